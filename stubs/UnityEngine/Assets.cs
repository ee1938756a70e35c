// Stand-in for the Unity engine (UnityEngine): Application, Scenes, Resources, assets (Texture2D, TextAsset, AudioClip,
// Material), AudioSource, Renderer and AssetBundle (a zip archive, one entry per asset).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static void LoadLevel(string name)
		{
			int index = Scenes.IndexOf(name);
			if (index < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingLevel = index;
		}
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= Scenes.list.Count) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingLevel = index;
		}
		public static int loadedLevel { get { return Scenes.current; } }
		public static string loadedLevelName { get { return Scenes.current < 0 ? "" : Scenes.list[Scenes.current].Key; } }
		public static string persistentDataPath
		{
			get
			{
				// Unity gives a fixed per-platform application folder; this stub takes
				// PERSISTENT_DATA_PATH when it is set, otherwise a folder under the user profile,
				// and creates the folder on every read.
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-player");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static void OpenURL(string url)
		{
			// Nothing is opened here, unlike Unity, which hands the URL to the system: the stub
			// only records it in Player.OpenedUrls and prints it.
			lock (Player.OpenedUrls) Player.OpenedUrls.Add(url);
			Console.Out.WriteLine("open url: " + url);
		}
		public static void Quit() { Player.QuitRequested = true; }
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get; internal set; }
	}

	/// <summary>Stand-in only: the scenes of the build, in build order.</summary>
	public static class Scenes
	{
		internal static readonly List<KeyValuePair<string, Action>> list = new List<KeyValuePair<string, Action>>();
		internal static int current = -1;

		public static void Register(string name, Action setup)
		{
			int i = IndexOf(name);
			KeyValuePair<string, Action> entry = new KeyValuePair<string, Action>(name, setup);
			if (i < 0) list.Add(entry); else list[i] = entry;
		}

		internal static int IndexOf(string name) { return list.FindIndex(p => p.Key == name); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Stand-in only: a prefab at path, built once on first load, kept as an asset outside the scene.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			builders[path] = build;
		}

		public static Object Load(string path)
		{
			Object found;
			if (loaded.TryGetValue(path, out found)) return found;
			Func<GameObject> build;
			if (builders.TryGetValue(path, out build))
			{
				Engine.BeginLoading();
				try
				{
					GameObject g = build();
					Engine.roots.Remove(g);
					g.isAsset = true;
					Engine.assets.Add(g);
					found = g;
				}
				finally { Engine.EndLoading(); }
			}
			else
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				string name = Path.GetFileName(path);
				if (File.Exists(file + ".png"))
				{
					// The PNG is not decoded: the stub gives a blank texture named after the path,
					// where Unity returns the imported image.
					found = new Texture2D(2, 2) { name = name };
				}
				else if (File.Exists(file + ".txt"))
					found = new TextAsset(File.ReadAllBytes(file + ".txt")) { name = name };
			}
			if (found != null) loaded[path] = found;
			return found;
		}
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return Decode(data); } }

		internal static string Decode(byte[] data)
		{
			if (data == null) return null;
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		bool playing, heard;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; heard = false; }
		public void Stop() { playing = false; }

		// No sound here: the screen shows a looping clip while it plays, a one-shot once.
		internal override string Describe()
		{
			if (!isPlaying || (!loop && heard)) return null;
			heard = true;
			return "sound: " + clip.name + (loop ? " (loop)" : "");
		}
	}

	public class Material : Object
	{
		public int renderQueue = 2000;
		public Material(string contents) { }
		/// <summary>
		/// Copies only renderQueue, where Unity's copy constructor takes over the shader and every
		/// property of source; the string constructor likewise ignores its shader source.
		/// </summary>
		public Material(Material source) { renderQueue = source.renderQueue; }
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool instanced;
		public Material[] sharedMaterials { set { mats = (Material[])value.Clone(); instanced = false; } }

		// As in Unity, reading materials gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < mats.Length; i++)
						if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
					instanced = true;
				}
				return (Material[])mats.Clone();
			}
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly List<Object> items = new List<Object>();

		public Object mainAsset { get { return items.Count > 0 ? items[0] : null; } }
		public Object Load(string name)
		{
			return destroyed ? null : items.Find(o => o.name == name);
		}
		public Object[] LoadAll() { return destroyed ? new Object[0] : items.ToArray(); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in items) o.destroyed = true;
			destroyed = true;
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			if (binary == null) return null;
			try
			{
				AssetBundle bundle = new AssetBundle();
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.Name.Length == 0) continue;
						MemoryStream ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						byte[] data = ms.ToArray();
						string name = Path.GetFileNameWithoutExtension(e.Name);
						if (e.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
						{
							bundle.items.Add(new Texture2D(2, 2) { name = name });
						}
						else bundle.items.Add(new TextAsset(data) { name = name });
					}
				}
				return bundle;
			}
			catch (InvalidDataException)
			{
				return null;
			}
		}
	}
}
