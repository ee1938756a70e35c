// Stand-in for the ScalableWebView plugin (a native web view): fetches the page with WWW and shows
// its title on the stand-in player's screen.
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;
using UnityEngine;

public class ScalableWebView : MonoBehaviour
{
	public string productionUrl;
	public string developmentUrl;

	private bool requested;
	private bool loading;
	private bool visible = true;
	private string title;
	private string error;

	private string Url
	{
		get { return BaseConfig.Environment == BaseConfig.EnvironmentType.Production ? productionUrl : developmentUrl; }
	}

	// Activated with a URL set (WebViewController): loads by itself.
	private void OnEnable()
	{
		if (!requested && !string.IsNullOrEmpty(Url)) Load();
	}

	// Shows the view (activating its object) and fetches the page of the current environment.
	public void Load()
	{
		requested = true;
		if (!gameObject.activeSelf) gameObject.SetActive(true);
		loading = true;
		StartCoroutine(Fetch(Url));
	}

	public void SetVisible(bool visible) { this.visible = visible; }

	private IEnumerator Fetch(string url)
	{
		WWW www = new WWW(url);
		while (!www.isDone) yield return null;
		loading = false;
		if (!string.IsNullOrEmpty(www.error))
		{
			error = www.error;
			Debug.LogWarning("web view: " + url + ": " + error);
			yield break;
		}
		Match m = Regex.Match(www.text ?? string.Empty, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		title = m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value).Trim() : url;
		// The scene's controller sits on an ancestor (the UI root).
		SendMessageUpwards("OnWebviewLoadCompleted", null, SendMessageOptions.DontRequireReceiver);
	}

	internal override string Describe()
	{
		if (!requested || !visible) return null;
		if (loading) return "web page (loading)";
		return error != null ? "web page error: " + error : "web page " + title;
	}
}
