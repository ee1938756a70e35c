// Stand-in for the push notification plugin: registers this device with a generated token (kept under
// Application.persistentDataPath) and answers the News controller as the native side would.
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class PushNotificationManager
{
	private static PushNotificationManager instance;

	public static PushNotificationManager Instance
	{
		get { return instance ?? (instance = new PushNotificationManager()); }
	}

	public bool NeedTokenPolling { get; private set; }
	public bool IsRegistered { get; private set; }

	public void ClearNotifications() { Debug.Log("push: notifications cleared"); }

	public void QueryDeviceToken() { NeedTokenPolling = true; }

	// Polled while NeedTokenPolling: the token is ready, or registration failed.
	public void CheckDeviceToken()
	{
		NeedTokenPolling = false;
		string token;
		try
		{
			string path = Path.Combine(Application.persistentDataPath, "push_device_token");
			token = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
			if (token.Length == 0)
			{
				token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, token);
			}
		}
		catch (Exception e)
		{
			Send("OnNotificationError", e.Message);
			return;
		}
		IsRegistered = true;
		Send("OnNotificationRegistered", token);
	}

	private static void Send(string method, string arg)
	{
		var receiver = UnityEngine.Object.FindObjectOfType(typeof(App.Controller.NewsController)) as Component;
		if (receiver != null) receiver.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}
}
