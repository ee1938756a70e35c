/*
 * Shows a character's full image in a popup. It places a default texture from Resources first,
 * then requests the original image from the asset-bundle loader. A success replaces the texture,
 * and a retryable error schedules RetryLoadImage after 5 seconds. Other errors leave the default
 * texture in place.
 */
using UnityEngine;
using App.Data;
using App.Model;

namespace App.Widget {
	[AddComponentMenu("Rendering/SetRenderQueue")]
	public class ChracterItemViewInPopup : Widget
	{
		public UITexture image;
		/// <summary>
		/// Decremented before the check, so values 4 down to 0 allow a retry: five retries in all.
		/// The counter is never reset, so the limit covers every LoadImage call on this component.
		/// </summary>
		private int retryCount = 5;
		private Character chracter;
		
		public ChracterItemViewInPopup ()
		{
		}
		
		
		public void Start ()
		{
		}
		
		
		public void LoadImage (Character chracter)
		{
			this.chracter = chracter;
			// Gives the popup an image while loading and after a non-retryable failure.
			image.mainTexture = Resources.Load ("Textures/CharacterSelect/chracterDefault_pop") as Texture2D;
			
			NorridorAssetBundleLoader.Instance.LoadCharacterImageOriginal (
			delegate(AssetBundleLoader.Result r) {
				if (r.errorCode == ErrorCode.Success) {
					this.image.mainTexture = (Texture2D)r.mainAsset;
				} else if (r.errorType == ErrorHandleType.Retryable) {
					if ((this.retryCount -= 1) >= 0) {
						// Invoke finds the method by its name string, so renaming RetryLoadImage
						// stops retries without a compile error.
						this.Invoke ("RetryLoadImage", 5.0f); 
						Debug.Log ("Retrying...");
					} else {
						Debug.LogWarning ("Retry Over");
					}
				}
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
