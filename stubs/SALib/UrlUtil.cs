// Stand-in for the URL helper shared by SALib and WeldaNex; global namespace so both NorridorApi and AssetBundleLoader see it.
using System;

public static class UrlUtil
{
	/// <summary>Appends name=value (value escaped) with '?' or '&' as the URL needs.</summary>
	public static string AppendParam(string url, string name, string value)
	{
		string sep = url.IndexOf('?') < 0 ? "?" : (url.EndsWith("?") || url.EndsWith("&") ? "" : "&");
		return url + sep + name + "=" + Uri.EscapeDataString(value ?? "");
	}
}
