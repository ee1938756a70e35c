// Stand-in for the Unity engine (UnityEngine): value types, attributes, Time, Debug, Mathf, Screen, SystemInfo, GUI.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Rect
	{
		/// <summary>
		/// The arguments are dropped, so this Rect keeps no position or size, unlike Unity's Rect.
		/// </summary>
		public Rect(float x, float y, float width, float height) { }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
	}

	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.deltaTime; } }
	}

	public static class Debug
	{
		static readonly object sync = new object();
		static string last;
		static int repeats;

		// Consecutive repeats of one line (an error in every Update) are collapsed into a count.
		internal static void Write(string kind, object message)
		{
			string text = kind + (message == null ? "Null" : message.ToString());
			lock (sync)
			{
				if (text == last) { repeats++; return; }
				Flush();
				last = text;
				Console.Out.WriteLine(text);
				Console.Out.Flush();
			}
		}

		internal static void Flush()
		{
			lock (sync)
			{
				if (repeats > 0) Console.Out.WriteLine("(the line above repeated " + repeats + " more times)");
				repeats = 0;
				last = null;
			}
		}
		public static void Log(object message) { Write("log: ", message); }
		public static void LogWarning(object message) { Write("warning: ", message); }
		public static void LogError(object message) { Write("error: ", message); }
		public static void LogException(Exception exception)
		{
			// The reflection frames of the message call are left out.
			string[] lines = exception.ToString().Split('\n');
			Write("exception: ", string.Join("\n", Array.FindAll(lines, l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 640 by 1136 here, while Unity reports the real screen or window
		/// size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The model name is fixed here, while Unity reports the device's own model.
		/// </summary>
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	/// <summary>Immediate mode GUI: calls during OnGUI are recorded for the player's screen.</summary>
	public static class GUI
	{
		internal static List<string> items = new List<string>();
		internal static List<string> shown = new List<string>();
		internal static string pressed;
		internal static bool pressUsed;

		public static bool Button(Rect position, string text)
		{
			items.Add("[gui button] " + text);
			if (pressed != null && pressed == text)
			{
				pressUsed = true;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text)
		{
			items.Add("[gui label] " + text);
		}
	}
}
