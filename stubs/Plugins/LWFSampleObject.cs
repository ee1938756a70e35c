// Stand-in for the LWF animation renderer's sample object: the result animation and the picture put
// into it, shown as text on the stand-in player's screen.
using UnityEngine;

public class LWFSampleObject : MonoBehaviour
{
	private bool playing;
	private Texture2D picture;
	private string pictureName;

	public void Load() { playing = true; }

	// Puts texture into the animation's image slot named name.
	public void ChangeTexture(Texture2D texture, string name)
	{
		picture = texture;
		pictureName = name;
	}

	internal override string Describe()
	{
		if (!playing && picture == null) return null;
		string s = "animation " + (playing ? "playing" : "not started");
		return picture == null ? s : s + ", picture " + pictureName + " = " + picture.name;
	}
}
