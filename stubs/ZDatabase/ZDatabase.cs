// Stand-in for the ZDatabase key-value store: fields kept in an append-only file under
// Application.persistentDataPath (replayed on load), Enc values encrypted with AES.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace ZDataBase { }

public class ZDatabase
{
	private const byte OpSet = 0, OpRemove = 1;
	private static ZDatabase current;

	private readonly string dir;
	private readonly Dictionary<string, string> fields = new Dictionary<string, string>();
	private readonly byte[] key;
	private FileStream stream;
	private BinaryWriter writer;

	/// <summary>The store of the current persistentDataPath (reopened when the path changes).</summary>
	public static ZDatabase instance
	{
		get
		{
			string path = Application.persistentDataPath;
			if (current == null || current.dir != path)
			{
				if (current != null)
				{
					current.writer.Dispose();
				}
				current = new ZDatabase(path);
			}
			return current;
		}
	}

	private ZDatabase(string dir)
	{
		this.dir = dir;
		Directory.CreateDirectory(dir);
		string keyPath = Path.Combine(dir, "zdatabase.key");
		if (!File.Exists(keyPath))
		{
			File.WriteAllBytes(keyPath, RandomNumberGenerator.GetBytes(32));
		}
		key = File.ReadAllBytes(keyPath);

		string dataPath = Path.Combine(dir, "zdatabase.dat");
		stream = new FileStream(dataPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
		int records = 0;
		long good = 0;
		var reader = new BinaryReader(stream, Encoding.UTF8, true);
		try
		{
			while (stream.Position < stream.Length)
			{
				byte op = reader.ReadByte();
				string name = reader.ReadString();
				if (op == OpSet)
				{
					fields[name] = reader.ReadString();
				}
				else
				{
					fields.Remove(name);
				}
				records++;
				good = stream.Position;
			}
		}
		catch (Exception e) when (e is EndOfStreamException || e is FormatException)
		{
			// A record cut off by a crash is dropped with everything after it.
		}
		stream.SetLength(good);
		writer = new BinaryWriter(stream, Encoding.UTF8);
		if (records > 1000 && records > 2 * fields.Count)
		{
			Rewrite();
		}
		stream.Seek(0, SeekOrigin.End);
	}

	/// <summary>Replaces the log with one record per live field.</summary>
	private void Rewrite()
	{
		stream.SetLength(0);
		foreach (KeyValuePair<string, string> field in fields)
		{
			writer.Write(OpSet);
			writer.Write(field.Key);
			writer.Write(field.Value);
		}
		writer.Flush();
	}

	private void Put(string name, string value)
	{
		fields[name] = value;
		writer.Write(OpSet);
		writer.Write(name);
		writer.Write(value);
		writer.Flush();
	}

	private string Get(string name)
	{
		string value;
		return fields.TryGetValue(name, out value) ? value : null;
	}

	private string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] iv = aes.IV;
			byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
			byte[] all = new byte[iv.Length + data.Length];
			iv.CopyTo(all, 0);
			data.CopyTo(all, iv.Length);
			return Convert.ToBase64String(all);
		}
	}

	private string GetEnc(string name)
	{
		string stored = Get(name);
		if (stored == null)
		{
			return null;
		}
		try
		{
			byte[] all = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create())
			{
				aes.Key = key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
			}
		}
		catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
		{
			return null;
		}
	}

	private static string Str(float v) { return v.ToString("R", CultureInfo.InvariantCulture); }
	private static string Str(Vector3 v) { return Str(v.x) + "," + Str(v.y) + "," + Str(v.z); }

	private static int ToInt(string s, int def)
	{
		int v;
		return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
	}

	private static float ToFloat(string s, float def)
	{
		float v;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
	}

	private static Vector3 ToVector3(string s)
	{
		string[] p = s == null ? null : s.Split(',');
		return p == null || p.Length != 3 ? default(Vector3) : new Vector3(ToFloat(p[0], 0), ToFloat(p[1], 0), ToFloat(p[2], 0));
	}

	public void Write(string name, string value) { Put(name, value ?? ""); }
	public void Write(string name, int value) { Put(name, value.ToString(CultureInfo.InvariantCulture)); }
	public void Write(string name, float value) { Put(name, Str(value)); }
	public void Write(string name, Vector3 value) { Put(name, Str(value)); }

	public void WriteEnc(string name, string value) { Put(name, Encrypt(value ?? "")); }
	public void WriteEnc(string name, int value) { Put(name, Encrypt(value.ToString(CultureInfo.InvariantCulture))); }
	public void WriteEnc(string name, float value) { Put(name, Encrypt(Str(value))); }
	public void WriteEnc(string name, bool value) { Put(name, Encrypt(value ? "1" : "0")); }
	public void WriteEnc(string name, Vector3 value) { Put(name, Encrypt(Str(value))); }

	/// <summary>The stored text, or null when the field is absent.</summary>
	public string ReadString(string name) { return Get(name); }
	public int ReadInt(string name, int defaultValue) { return ToInt(Get(name), defaultValue); }
	public float ReadFloat(string name, float defaultValue) { return ToFloat(Get(name), defaultValue); }
	public Vector3 ReadVector3(string name) { return ToVector3(Get(name)); }

	public string ReadEncString(string name) { return GetEnc(name); }
	public int ReadEncInt(string name, int defaultValue) { return ToInt(GetEnc(name), defaultValue); }
	public float ReadEncFloat(string name, float defaultValue) { return ToFloat(GetEnc(name), defaultValue); }
	public Vector3 ReadEncVector3(string name) { return ToVector3(GetEnc(name)); }

	public void RemoveField(string name)
	{
		if (fields.Remove(name))
		{
			writer.Write(OpRemove);
			writer.Write(name);
			writer.Flush();
		}
	}

	public void RemoveAllFields()
	{
		fields.Clear();
		Rewrite();
	}
}
