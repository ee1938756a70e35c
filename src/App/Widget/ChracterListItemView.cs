/*
 * Loads a character thumbnail into a list item through the asset-bundle loader, retrying retryable
 * errors after 5 seconds, up to five times per component. No default texture is set, and the image
 * object is activated after every callback, whatever the result.
 */
using UnityEngine;
using App.Data;
using App.Model;

namespace App.Widget {
	public class ChracterListItemView : Widget
	{
		public UITexture image;
		
		private int retryCount = 5;
		private Character chracter;
		
		public ChracterListItemView ()
		{
		}
		
		
		public void Start ()
		{
		}
		
 
		public void Initialize (Character chracter)
		{
			LoadImage (chracter);
		}
		
		
		private void LoadImage (Character chracter)
		{
			this.chracter = chracter;
			NorridorAssetBundleLoader.Instance.LoadCharacterImageThumb (
			delegate(AssetBundleLoader.Result r) {
				if (r.errorCode == ErrorCode.Success) {
					this.image.mainTexture = (Texture2D)r.mainAsset;
				} else if (r.errorType == ErrorHandleType.Retryable) {
					if ((this.retryCount -= 1) >= 0) {
						this.Invoke ("RetryLoadImage", 5.0f); 
						Debug.Log ("Retrying...");
					} else {
						Debug.LogWarning ("Retry Over");
					}
				} 
				// Runs on success, retry and failure alike, so the image becomes visible even when
				// no texture was loaded.
				image.gameObject.SetActive (true);
			},
			chracter,
			this.gameObject);
		}

		private void RetryLoadImage ()
		{
			LoadImage (this.chracter);
		}
	}
}
