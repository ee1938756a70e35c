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
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-player");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static void OpenURL(string url)
		{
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
			loaded.Remove(path);
		}

		public static Object Load(string path)
		{
			Object found;
			if (loaded.TryGetValue(path, out found) && !Object.IsNull(found)) return found;
			found = null;
			Func<GameObject> build;
			if (builders.TryGetValue(path, out build))
			{
				Engine.BeginLoading();
				try
				{
					GameObject g = build();
					if (g != null)
					{
						if (g.tr.parentTr != null) { g.tr.parentTr.children.Remove(g.tr); g.tr.parentTr = null; }
						Engine.roots.Remove(g);
						g.isAsset = true;
						Engine.assets.Add(g);
						found = g;
					}
				}
				finally { Engine.EndLoading(); }
			}
			else
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				string name = Path.GetFileName(path);
				if (File.Exists(file + ".png"))
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file + ".png"));
					tex.name = name;
					found = tex;
				}
				else if (File.Exists(file + ".txt"))
					found = new TextAsset(File.ReadAllBytes(file + ".txt")) { name = name };
			}
			if (found != null) loaded[path] = found;
			return found;
		}
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from a PNG header; other data is refused as Unity does.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return Decode(data); } }
		public override string ToString() { return text; }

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
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute;
		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class Material : Object
	{
		public int renderQueue = 2000;
		public Texture mainTexture;
		public Material(string contents) { }
		public Material(Material source) { renderQueue = source.renderQueue; mainTexture = source.mainTexture; name = source.name; }
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool instanced;
		public bool enabled = true;
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { sharedMaterials = new Material[] { value }; } }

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
			set { mats = (Material[])value.Clone(); instanced = true; }
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { materials = new Material[] { value }; } }
	}

	public sealed class AssetBundle : Object
	{
		readonly List<Object> items = new List<Object>();

		public Object mainAsset { get { return items.Count > 0 ? items[0] : null; } }
		public Object Load(string name)
		{
			return destroyed ? null : items.Find(o => o.name == name);
		}
		public Object Load(string name, Type type)
		{
			return destroyed ? null : items.Find(o => o.name == name && type.IsInstanceOfType(o));
		}
		public Object LoadAsset(string name) { return Load(name); }
		public Object[] LoadAll() { return destroyed ? new Object[0] : items.ToArray(); }
		public Object[] LoadAll(Type type) { return destroyed ? new Object[0] : items.FindAll(type.IsInstanceOfType).ToArray(); }
		public bool Contains(string name) { return items.Exists(o => o.name == name); }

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
							Texture2D tex = new Texture2D(2, 2);
							tex.LoadImage(data);
							tex.name = name;
							bundle.items.Add(tex);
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
