// Stand-in for the Unity engine (UnityEngine): the player, i.e. the frame loop, the text renderer and typed input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		public static readonly List<string> OpenedUrls = new List<string>();
		public static volatile bool QuitRequested;
		const double FrameSeconds = 1.0 / 60.0;
		static double lastFrameStart;

		// ---- the world, for the player and for tests ----

		/// <summary>Resets the whole world, loads the scene and runs a frame.</summary>
		public static void Start(string scene)
		{
			int index = Scenes.IndexOf(scene);
			if (index < 0) throw new ArgumentException("Scene not registered: " + scene);
			Engine.Reset();
			lock (OpenedUrls) OpenedUrls.Clear();
			QuitRequested = false;
			Engine.LoadLevelNow(index);
			Frame();
		}

		public static void Frame() { Engine.Frame(); }

		static void PacedFrame()
		{
			double wait = lastFrameStart + FrameSeconds - Engine.clock.Elapsed.TotalSeconds;
			if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			lastFrameStart = Engine.clock.Elapsed.TotalSeconds;
			Engine.Frame();
		}

		public static void Wait(float seconds)
		{
			double end = Engine.clock.Elapsed.TotalSeconds + seconds;
			do PacedFrame(); while (Engine.clock.Elapsed.TotalSeconds < end);
		}

		public static bool WaitUntil(Func<bool> cond, float timeout)
		{
			double end = Engine.clock.Elapsed.TotalSeconds + timeout;
			while (!cond())
			{
				if (Engine.clock.Elapsed.TotalSeconds >= end) return false;
				PacedFrame();
			}
			return true;
		}

		/// <summary>An active object by name or path of names "A/B/C" (first in hierarchy order); "PATH#N" = the N-th match.</summary>
		public static GameObject Find(string path) { return Engine.Find(path); }

		static GameObject Target(string command, string path)
		{
			GameObject g = Find(path);
			if (g == null)
			{
				Refuse(command + " " + path + ": no active object of that name");
				return null;
			}
			GameObject cover = Cover(g);
			if (cover != null)
			{
				Refuse(command + " " + path + ": " + cover.tr.parent.go.name + " takes the touch");
				return null;
			}
			foreach (Component c in g.comps.ToArray())
				if (!c.destroyed && !c.AcceptsInput())
				{
					Refuse(command + " " + path + ": disabled");
					return null;
				}
			return g;
		}

		// NGUI sends a touch to the topmost collider. A full-screen one (a shown box's background)
		// lies over all but the box it backs, its parent, whose own parts lie over it.
		static GameObject Cover(GameObject target)
		{
			foreach (GameObject g in Engine.SceneObjects())
			{
				BoxCollider c = g.GetComponent<BoxCollider>();
				if (c == null || !g.activeInHierarchy || g.tr.parent == null || c.size.x < UnityEngine.Screen.width || c.size.y < UnityEngine.Screen.height) continue;
				Transform t = target.tr;
				while (t != null && t != g.tr.parent) t = t.parent;
				if (t == null) return g;
			}
			return null;
		}

		static void Refuse(string why) { Console.Out.WriteLine("refused: " + why); }

		static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool Click(string path) { return Press("click", path); }
		public static bool Toggle(string path) { return Press("toggle", path); }

		static bool Press(string command, string path)
		{
			GameObject g = Target(command, path);
			if (g == null) return false;
			g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Frames(3);
			return true;
		}

		public static bool Type(string path, string text) { return Send("type", path, "OnPlayerType", text ?? "", "nothing to type into"); }

		/// <summary>Drags the scroll view at path by dx and releases it.</summary>
		public static bool Drag(string path, float dx) { return Send("drag", path, "OnPlayerDrag", dx, "nothing to drag"); }

		static bool Send(string command, string path, string message, object arg, string none)
		{
			GameObject g = Target(command, path);
			if (g == null) return false;
			if (!g.comps.Exists(c => c is MonoBehaviour && Engine.HasMethod(c, message)))
			{
				Refuse(command + " " + path + ": " + none);
				return false;
			}
			g.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Frames(3);
			return true;
		}

		/// <summary>The app goes to the background (true) or comes back (false), as Unity tells every active object.</summary>
		public static void Pause(bool paused)
		{
			foreach (GameObject g in Engine.SceneObjects())
				if (g.activeInHierarchy) g.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
			Frames(3);
		}

		/// <summary>Presses the GUI button with this text during the next OnGUI pass.</summary>
		public static bool Gui(string text)
		{
			if (!GUI.shown.Contains("[gui button] " + text))
			{
				Refuse("gui " + text + ": no such GUI button");
				return false;
			}
			GUI.pressed = text;
			for (int i = 0; i < 10 && GUI.pressed != null; i++) Frame();
			bool pressed = GUI.pressed == null;
			GUI.pressed = null;
			Frames(2);
			return pressed;
		}

		// ---- the renderer ----

		/// <summary>The screen as text: scene name, active objects that show something (indented), GUI, opened URLs.</summary>
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("=== ").Append(Application.loadedLevelName).Append(" ===\n");
			Dictionary<string, int> counts = new Dictionary<string, int>();
			foreach (GameObject g in Engine.SceneObjects())
				if (g.activeInHierarchy) counts[g.name] = counts.TryGetValue(g.name, out int n) ? n + 1 : 1;
			Dictionary<string, int> seen = new Dictionary<string, int>();
			foreach (GameObject g in Engine.roots.ToArray()) Render(g, 0, sb, counts, seen);
			foreach (string item in GUI.shown) Line(sb, 0, item);
			lock (OpenedUrls) foreach (string url in OpenedUrls) Line(sb, 0, "[opened url] " + url);
			return sb.ToString();
		}

		static void Render(GameObject g, int depth, StringBuilder sb, Dictionary<string, int> counts, Dictionary<string, int> seen)
		{
			if (g.destroyed || !g.activeInHierarchy) return;
			// Names shared by several active objects get "#N", which Find and the commands accept.
			string name = g.name;
			if (counts.TryGetValue(name, out int count) && count > 1)
			{
				seen[g.name] = seen.TryGetValue(g.name, out int k) ? k + 1 : 1;
				name += "#" + seen[g.name];
			}
			List<string> texts = new List<string>();
			foreach (Component c in g.comps.ToArray())
			{
				if (c.destroyed) continue;
				string d;
				try { d = c.Describe(); }
				catch (Exception e) { d = "(" + e.GetType().Name + ")"; }
				if (!string.IsNullOrEmpty(d)) texts.Add(d);
			}
			if (texts.Count > 0) Line(sb, depth++, name + ": " + string.Join(" | ", texts));
			foreach (Transform t in g.tr.children.ToArray()) Render(t.go, depth, sb, counts, seen);
		}

		static void Line(StringBuilder sb, int depth, string text)
		{
			string indent = new string(' ', depth * 2);
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			sb.Append(indent).Append(lines[0]).Append('\n');
			for (int i = 1; i < lines.Length; i++) sb.Append(indent).Append("    ").Append(lines[i]).Append('\n');
		}

		// ---- the interactive player ----

		public static void Run(string[] args)
		{
			string scene = BaseConfig.StartSceneName;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--scene") scene = args[i + 1];
			Console.Out.WriteLine("commands: click PATH | type PATH TEXT | toggle PATH | drag PATH DX | gui TEXT | pause | resume | wait SECONDS | show | quit");
			try { Start(scene); }
			catch (ArgumentException e)
			{
				Console.Out.WriteLine(e.Message);
				return;
			}
			Settle();
			Debug.Flush();
			Console.Out.Write(Screen());
			BlockingCollection<string> input = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) input.Add(line);
				input.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();
			while (!QuitRequested)
			{
				string line;
				if (input.TryTake(out line))
				{
					Debug.Flush();
					if (!Execute(line.Trim())) break;
					Debug.Flush();
					if (!QuitRequested) Console.Out.Write(Screen());
				}
				else if (input.IsCompleted) break;
				else PacedFrame();
			}
			Debug.Flush();
			if (QuitRequested) Console.Out.WriteLine("(the application quit)");
		}

		static bool Execute(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return true;
			Console.Out.WriteLine("> " + line);
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			switch (cmd)
			{
				case "quit": return false;
				case "show": return true;
				case "wait":
					float s;
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) Wait(s);
					else Refuse("wait " + rest + ": not a number of seconds");
					return true;
				case "click": Click(Unquote(rest)); break;
				case "toggle": Toggle(Unquote(rest)); break;
				case "gui": Gui(rest); break;
				case "pause": Pause(true); break;
				case "resume": Pause(false); break;
				case "drag":
					int d = rest.LastIndexOf(' ');
					float dx;
					if (d > 0 && float.TryParse(rest.Substring(d + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out dx)) Drag(Unquote(rest.Substring(0, d).Trim()), dx);
					else Refuse("drag " + rest + ": give PATH and DX");
					break;
				case "type":
					string path, text;
					if (rest.StartsWith("\""))
					{
						int end = rest.IndexOf('"', 1);
						path = end < 0 ? rest.Substring(1) : rest.Substring(1, end - 1);
						text = end < 0 ? "" : rest.Substring(end + 1).TrimStart();
					}
					else
					{
						int t = rest.IndexOf(' ');
						path = t < 0 ? rest : rest.Substring(0, t);
						text = t < 0 ? "" : rest.Substring(t + 1);
					}
					Type(path, text);
					break;
				default:
					Console.Out.WriteLine("unknown command: " + cmd);
					return true;
			}
			Settle();
			return true;
		}

		static string Unquote(string s) { return s.Length > 1 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s; }

		// Runs frames until requests in flight have answered and their callbacks have run (at most 15 s).
		static void Settle()
		{
			double start = Engine.clock.Elapsed.TotalSeconds;
			for (int i = 0; i < 5; i++) PacedFrame();
			while (Engine.clock.Elapsed.TotalSeconds - start < 15 && !QuitRequested
				&& (WWW.running > 0 || Engine.pendingLevel >= 0 || Engine.clock.Elapsed.TotalSeconds - Engine.lastNetwork < 0.4))
				PacedFrame();
		}
	}
}
