using UnityEngine;

public class TopThumbnailManage : MonoBehaviour
{
	public UILabel titleLabel;

	public UITexture texture;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Title and texture are set together, so the label matches the image.
	/// </summary>
	private void SetContents(string title, Texture2D texture2D)
	{
		titleLabel.text = title;
		texture.mainTexture = texture2D;
	}

	#region Common Method
	
	/// <summary>
	/// タップイベントを通知する
	/// </summary>
	private void OnClick()
	{
	}
	#endregion
}
