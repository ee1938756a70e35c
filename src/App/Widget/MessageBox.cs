using System;
using UnityEngine;
using App.Data;
using App.Model;

namespace App.Widget
{
	/// <summary>
	/// Modal box with a message and either OK or Yes and No; hidden until shown. The callback gets
	/// the button pressed. While it is shown the scene's controllers get OnMessageBoxShow(true),
	/// and OnMessageBoxShow(false) when it closes.
	/// </summary>
	public class MessageBox : SingletonWidget<MessageBox>
	{
		public enum Selection
		{
			Ok,
			Yes,
			No
		}

		public UILabel messageLabel;
		public GameObject okButton;
		public GameObject yesButton;
		public GameObject noButton;

		private Action<Selection> callback;

		/// <summary>
		/// After OK: QuitApplication quits, GoToRegistration opens registration, SceneReloadable and
		/// ForceSceneReload reload the scene; the other types only close the box.
		/// </summary>
		public static void ShowError(string message, ErrorHandleType handleType, Action<Selection> callback = null)
		{
			ShowOk(message, (s) =>
			{
				if (callback != null)
				{
					callback(s);
				}
				switch (handleType)
				{
				case ErrorHandleType.QuitApplication:
					Application.Quit();
					break;
				case ErrorHandleType.GoToRegistration:
					Application.LoadLevel(BaseConfig.RegistrationSceneName);
					break;
				case ErrorHandleType.SceneReloadable:
				case ErrorHandleType.ForceSceneReload:
					Application.LoadLevel(Application.loadedLevel);
					break;
				}
			});
		}

		public static void ShowError(APIResponse response, Action<Selection> callback)
		{
			ShowError(response, response.ErrorHandleType, callback);
		}

		/// <summary>
		/// A Retryable response that carries its request is sent again by the API client after OK.
		/// </summary>
		public static void ShowError(APIResponse response, ErrorHandleType handleType, Action<Selection> callback)
		{
			ShowError(response.Message, handleType, (s) =>
			{
				if (callback != null)
				{
					callback(s);
				}
				if (handleType == ErrorHandleType.Retryable && response.RetryInfo != null)
				{
					NorridorApi.Instance.Retry(response.RetryInfo);
				}
			});
		}

		public static void ShowOk(string message, Action<Selection> callback)
		{
			Show(message, callback, true);
		}

		public static void ShowYesNo(string message, Action<Selection> callback)
		{
			Show(message, callback, false);
		}

		private static void Show(string message, Action<Selection> callback, bool ok)
		{
			MessageBox box = Instance;
			if (box == null)
			{
				Debug.LogError("MessageBox not found: " + message);
				return;
			}
			box.Open(message, callback, ok);
		}

		protected void ShowOkInternal(string message, Action<Selection> callback)
		{
			Open(message, callback, true);
		}

		// A box opened while another is shown replaces it.
		private void Open(string message, Action<Selection> callback_, bool ok)
		{
			callback = callback_;
			messageLabel.text = message;
			okButton.SetActive(ok);
			yesButton.SetActive(!ok);
			noButton.SetActive(!ok);
			gameObject.SetActive(true);
			NotifyControllers(true);
		}

		public void OnOk()
		{
			Close(Selection.Ok);
		}

		public void OnYes()
		{
			Close(Selection.Yes);
		}

		public void OnNo()
		{
			Close(Selection.No);
		}

		private void Close(Selection selection)
		{
			gameObject.SetActive(false);
			NotifyControllers(false);
			Action<Selection> done = callback;
			callback = null;
			if (done != null)
			{
				done(selection);
			}
		}

		private static void NotifyControllers(bool shown)
		{
			foreach (MonoBehaviour behaviour in FindObjectsOfType(typeof(MonoBehaviour)))
			{
				if (IsController(behaviour.GetType()))
				{
					behaviour.SendMessage("OnMessageBoxShow", shown, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		private static bool IsController(Type type)
		{
			for (; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(App.Controller.Controller<>))
				{
					return true;
				}
			}
			return false;
		}
	}
}
