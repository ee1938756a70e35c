// Stand-in for the SALib utility library: the members the game calls (object, hash, time, mail and retry helpers).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SALib.Array { }

namespace SALib
{
	public static class GameObjectUtil
	{
		/// <summary>Destroys go and returns true when another live T (not on go) already exists.</summary>
		public static bool DestroyIfAlreadyExists<T>(GameObject go) where T : Component
		{
			foreach (T other in UnityEngine.Object.FindObjectsOfType<T>())
			{
				if (other != null && other.gameObject != go)
				{
					UnityEngine.Object.Destroy(go);
					return true;
				}
			}
			return false;
		}
	}

	public static class Hash
	{
		/// <summary>SHA-1 of the UTF-8 text as 40 lowercase hex digits.</summary>
		public static string Generate(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text ?? ""))).ToLowerInvariant();
		}
	}

	public static class DateTimeUtil
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long ToUnixTime(DateTime time)
		{
			return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
		}

		public static DateTime FromUnixTime(long seconds)
		{
			return Epoch.AddSeconds(seconds);
		}
	}

	public static class Mail
	{
		public static void Open(string to, string subject, string body)
		{
			Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? ""));
		}
	}

	/// <summary>After a failure (Start) the next try waits Interval seconds; after MaxTries failures in a row it gives up until Stop.</summary>
	public class RetryTimer
	{
		private const float Interval = 10f;
		private const int MaxTries = 3;
		private int failures;
		private float retryAt;

		public bool Retrying { get { return failures > 0 && Time.time < retryAt; } }
		public bool CanRetry { get { return failures < MaxTries; } }

		public void Start()
		{
			failures++;
			retryAt = Time.time + Interval;
		}

		public void Stop()
		{
			failures = 0;
		}
	}
}
