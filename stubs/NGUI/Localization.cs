// Stand-in for NGUI (the Unity interface library): Localization, the key-to-text table, read from
// Resources/Localization.txt beside the program ("key,text" lines; "\n" in a text is a line break).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization
{
	private static readonly Dictionary<string, string> table = Load();

	// The text for key, or the key itself when it has none.
	public static string Get(string key)
	{
		string text;
		return key != null && table.TryGetValue(key, out text) ? text : key;
	}

	private static Dictionary<string, string> Load()
	{
		var d = new Dictionary<string, string>();
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt");
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			int i = line.IndexOf(',');
			if (i > 0) d[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
		}
		return d;
	}
}
