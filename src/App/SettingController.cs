/*
 * Runs the settings screen. Each viewWillAppear fetches the user to show the nickname. The page
 * buttons fill WebViewDataTransfer with a title, its language style and a page kind, then move to
 * the WebView scene. The contact button opens a mail carrying the nickname, OS, device model and
 * app version.
 */
using UnityEngine;
using App.Data;
using App.Widget;
using App.Model;


namespace App
{
    namespace Controller
    {
        public class SettingController : SceneController<SettingController>
        {
            // inspector
            public UILabel nickName;

            User user;

			/// <summary>
			/// Empty override, so the base Start does not run here.
			/// </summary>
			public override void Start()
			{
			}

			public void viewWillAppear()
			{
				Debug.Log("***** SettingController viewWillAppear");
				NorridorApi.Instance.GetUser(GetUserCallback, false);
			}

            private void GetUserCallback(APIResponse response)
            {
				if(ValidateResponse(response)){
					user = (User)response;
					nickName.text = user.nickname;
				}

				// Runs even when validation fails, while the other controllers close loading only
				// on success.
				Loading.Close();
            }

            // 遊び方
            public void HowToPlayButtonHandler()
            {
                GoToWebScene("遊び方", kWebKind.Help, false);
            }

            // お問い合わせ
            public void ContactButtonHandler()
            {
                OpenInquiryMail();
            }

            // 特定商取引法
            public void ConventionsButtonHandler()
            {
                GoToWebScene("特定商取引法表記", kWebKind.Syoutori, false);
            }

            // ユーザー規約
            public void UserAgreementButtonHandler()
            {
                GoToWebScene("利用規約", kWebKind.Kiyaku, false);
            }

            // プライバシーポリシー
            public void PrivacyPolicyButtonHandler()
            {
                // Only the privacy page passes true, so WebViewController uses SetNavigationTitle
                // for it and SetNavigationTitle_ja for the rest.
                GoToWebScene("プライバシーポリシー", kWebKind.Privacy, true);
            }

            //　WebViewへの移動
            private void GoToWebScene(string navigationTitle, kWebKind webkind, bool isNavigationTitle_en)
            {
                WebViewDataTransfer dataTransfer = WebViewDataTransfer.Instance;
                dataTransfer.navigationTitle = navigationTitle;
                dataTransfer.isNavigationTitle_en = isNavigationTitle_en;
                dataTransfer.webKind = webkind;

                // All three fields are set first because WebViewController reads them in Awake.
                dataTransfer.TransferScene("WebView");
            }

			// メーラー起動
			public void OpenInquiryMail()
			{
				// 件名
				string subject = Localization.Get("inquiry_mail_subject");

				// 送信者
				string from = string.Empty;
				// If no user has been fetched yet, or the fetch failed, the sender name stays
				// empty.
				if(user != null){
					from = user.nickname;
				}
				string toAddress = Norridor.AppConfig.SupportMailAddress;

				// 端末
				string device = SystemInfo.deviceModel;

				// 本文
				string body = string.Format(Localization.Get("inquiry_mail_body"), from, SystemInfo.operatingSystem, device, BaseConfig.AppVersion);

				// The body was formatted with the nickname, OS, device model and app version as
				// arguments 0 to 3 of the localized template.
				SALib.Mail.Open(toAddress, subject, body);
			}
        }
    }
}
