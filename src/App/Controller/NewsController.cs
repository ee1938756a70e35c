/*
 * The start-up scene. It checks that the app is genuine, clears notifications, asks for a device
 * token and requests update info. Update polls for the token and loads the web view once the
 * update check passed and either registration ended (by success or error) or 15 seconds passed.
 * Message boxes hide and reshow the web view through flags that take effect only after it finished
 * loading. OnStart goes to Top when a session exists, or to Introduction otherwise.
 */
using UnityEngine;
using App.Data;
using App.Widget;
using App.Model;

namespace App.Controller
{
	public class NewsController : SceneController<NewsController>
	{
		public ScalableWebView webview;

		private PushNotificationManager notification;

		private float startTime;

		private bool errorNotification;
		private bool finishUpdateCheck;
		private bool webviewLoaded;
		private bool needToHideWebview;
		private bool needToShowWebview;
		/// <summary>
		/// Set once, so webview.Load runs a single time.
		/// </summary>
		private bool startupCheckFinished;

		private void Start ()
		{
			Loading.Show();
			if(Application.genuineCheckAvailable){
				if(!Application.genuine){
					MessageBox.ShowError(Localization.Get("aplication_cracked"), ErrorHandleType.QuitApplication);
					return;
				}
			}

			notification = PushNotificationManager.Instance;
			notification.ClearNotifications();
			notification.QueryDeviceToken();

			NorridorApi.Instance.GetAppUpdateInfo(GetAppUpdateInfoCallback);

			this.startTime = Time.time;
		}


		void GetAppUpdateInfoCallback(APIResponse response){
			if (ValidateResponse(response)){
				var info = (AppUpdateInfo)response;
				// When an update is flagged, the box opens info.url_scheme and quits.
				// finishUpdateCheck stays false, so the web view is not loaded.
				if(info.update_flag == AppModel.Bool.True){
					ShowUpdateMessage(info.url_scheme);
				}else{
					finishUpdateCheck = true;
				}
			}
		}

		private void ShowUpdateMessage(string url){
			var text = Localization.Get("update_notice");
			MessageBox.ShowOk(text, delegate(MessageBox.Selection s) {
				Application.OpenURL(url);
				Application.Quit();
			});
		}

		// Update is called once per frame

		void Update ()
		{
			// プッシュ通知のポーリング
			if(notification.NeedTokenPolling){
				notification.CheckDeviceToken();
			}

			var displayTime = Time.time - startTime;

			if(!startupCheckFinished && finishUpdateCheck){
				// For example, with no token and no error, Load waits until 15 seconds after
				// Start.
				if(errorNotification || notification.IsRegistered || displayTime > 15){
					webview.Load();
					startupCheckFinished = true;
				}
			}

			// Visibility requests made before loading stay in the flags and are applied once
			// loading completes.
			if(webviewLoaded){
				if(needToHideWebview){
					webview.SetVisible(false);
					needToHideWebview = false;
				}

				if(needToShowWebview){
					webview.SetVisible(true);
					needToShowWebview = false;
				}
			}
		}

		public void OnNotificationRegistered(string deviceToken){
			var old = Session.DeviceToken;

			// Only a non-empty token that differs from the stored one replaces
			// Session.DeviceToken.
			if(!string.IsNullOrEmpty(deviceToken) &&
			   	old != deviceToken)
			{
				Session.DeviceToken = deviceToken;
			}
			Debug.Log("Registration Success. token:" + deviceToken);
		}

		public void OnNotificationError(string errorId){
			Debug.LogError("Faild to register notification. errorid=" + errorId);
			this.errorNotification = true;
		}

		public void OnStart(){
			if(Session.Exists){
				GoToScene("Top");
			}else{
				GoToScene("Introduction");
			}
		}

		public void OnMessageBoxShow(bool enabled){
			if(enabled){
				needToHideWebview = true;
			}else{
				needToShowWebview = true;
			}
		}

		public void OnWebviewLoadCompleted(){
			this.webviewLoaded = true;
		}
	}
}
