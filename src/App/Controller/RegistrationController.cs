/*
 * Registers the user. RegisterUser trims the nickname, rejects an empty one, asks for confirmation
 * and sends it with the device token. On success a start box leads to Top, and a CPA event with
 * code 1 is sent.
 */
using UnityEngine;
using App.Widget;
using App.Data;
using App.Model;
using Norridor;

namespace App.Controller
{
	public class RegistrationController : SceneController<RegistrationController>
	{
		public UIInput nicknameInput;

		// Use this for initialization
		public override void Start ()
		{
			base.Start();
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		public void RegisterUser(){
			// Trimming means a nickname made only of spaces counts as empty.
			var nickname = nicknameInput.value.Trim();
			if(string.IsNullOrEmpty(nickname)){
				MessageBox.ShowError(Localization.Get("error_nickname_empty"), ErrorHandleType.Interruption);
				return;
			}

			MessageBox.ShowYesNo(Localization.Get("confirm_registration"), delegate(MessageBox.Selection s) {
				if(s == MessageBox.Selection.Yes){
					NorridorApi.Instance.Register(RegisterCallback, Session.DeviceToken, nickname, true);
				}
			});
		}

		public void RegisterCallback(APIResponse response){
			if(ValidateResponse(response)){
				MessageBoxEx.ShowStart(Localization.Get("finish_registration"), delegate(MessageBox.Selection s) {
					GoToScene ("Top");
				});
				// プロモ送信(アカウント発行)
				eeafPlugin.CPA(AppConfig.EeafCsid, "1", Session.Uid, string.Empty);
			}
		}
	}
}
