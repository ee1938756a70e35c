// Stand-in for the WeldaNex library: file cache, array helpers, deferred WWW disposal and the Hash alias.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace WeldaNex
{
	/// <summary>Texts kept as files under persistentDataPath/rootKey/, one file per hashed key.</summary>
	public class Cache
	{
		private readonly string rootKey;

		public Cache(string rootKey)
		{
			this.rootKey = rootKey;
		}

		private string Dir { get { return Path.Combine(Application.persistentDataPath, rootKey); } }

		private string FilePath(string key)
		{
			return Path.Combine(Dir, SALib.Hash.Generate(key));
		}

		public void Set(string text, string key)
		{
			Directory.CreateDirectory(Dir);
			File.WriteAllText(FilePath(key), text ?? "");
		}

		public string GetString(string key)
		{
			string path = FilePath(key);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		public void Delete(string key)
		{
			File.Delete(FilePath(key));
		}

		public void Clear()
		{
			if (Directory.Exists(Dir))
			{
				Directory.Delete(Dir, true);
			}
		}
	}

	public static class ArrayUtil
	{
		public static void Zerofill(byte[] bytes)
		{
			if (bytes != null)
			{
				System.Array.Clear(bytes, 0, bytes.Length);
			}
		}

		/// <summary>The values joined by separator; null gives "".</summary>
		public static string ToString(int[] values, char separator)
		{
			return values == null ? "" : string.Join(separator, values);
		}
	}

	public static class Hash
	{
		public static string Generate(string text)
		{
			return SALib.Hash.Generate(text);
		}
	}

	/// <summary>Keeps running requests and disposes each once it is done (checked every frame).</summary>
	public class ObjectDisposer : MonoBehaviour
	{
		private static ObjectDisposer instance;
		private readonly List<WWW> pending = new List<WWW>();

		public static ObjectDisposer Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("ObjectDisposer");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<ObjectDisposer>();
				}
				return instance;
			}
		}

		public void Add(WWW www)
		{
			pending.Add(www);
		}

		private void Update()
		{
			for (int i = pending.Count - 1; i >= 0; i--)
			{
				if (pending[i].isDone)
				{
					pending[i].Dispose();
					pending.RemoveAt(i);
				}
			}
		}

		private void OnDestroy()
		{
			foreach (WWW www in pending)
			{
				www.Dispose();
			}
			pending.Clear();
		}
	}
}
