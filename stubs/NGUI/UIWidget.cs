// Stand-in for NGUI (the Unity interface library): the widgets (UIRect, UIWidget, UISprite, UILabel,
// UITexture). No drawing: each widget describes itself to the stand-in player's screen text.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract void SetRect(float x, float y, float width, float height);
}

public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public Color color = new Color(1f, 1f, 1f, 1f);
	public int width = 100;
	public int height = 100;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// Rect given by its bottom-left corner; the widget's pivot is its centre.
	public override void SetRect(float x, float y, float width, float height)
	{
		this.width = (int)System.Math.Round(width);
		this.height = (int)System.Math.Round(height);
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)System.Math.Floor(x + width * 0.5f + 0.5f), (float)System.Math.Floor(y + height * 0.5f + 0.5f), p.z);
	}

	// A widget's alpha also fades the widgets under it: hidden when any alpha up the chain is 0.
	internal static bool IsHidden(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UIWidget w = t.GetComponent<UIWidget>();
			if (w != null && w.color.a <= 0.001f) return true;
		}
		return false;
	}

	internal virtual string Show() { return null; }

	internal override string Describe()
	{
		string s = Show();
		return s == null || IsHidden(gameObject) ? null : s;
	}
}

public class UISpriteData
{
	public int width;
	public int height;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;

	// No atlas here: a sprite keeps the size of its widget.
	public UISpriteData GetAtlasSprite()
	{
		return new UISpriteData { width = width, height = height };
	}

	internal override string Show() { return string.IsNullOrEmpty(spriteName) ? null : "sprite " + spriteName; }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;

	internal override string Show() { return string.IsNullOrEmpty(text) ? null : text.Replace("\r", "").Replace("\n", " / "); }
}

public class UITexture : UIWidget
{
	public Texture2D mainTexture;

	internal override string Show() { return mainTexture == null ? null : "texture " + mainTexture.name; }
}
