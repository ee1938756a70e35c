/*
 * Shows one title thumbnail in the title grid. Initialize stores the title, makes the tile's
 * sprite fully transparent and starts an asset bundle load. The load callback sets the texture on
 * success, schedules a retry for retryable errors, and then fades the tile in. A tap hands the
 * title and its texture to the character select data transfer and switches to that scene.
 */
using UnityEngine;
using App.Model;
using App.Data;

namespace App.Widget
{
	public class GameTitleListItemView : Widget
	{
		public UITexture image;

		private PCSoft soft;

		/// <summary>
		/// Each retryable failure decrements this before the check, so a start of 5 allows five
		/// retries, 5 seconds apart, before Retry Over is logged.
		/// </summary>
		private int retryCount = 5;


		public void Initialize(PCSoft soft_)
		{
			// A null title gets no load and stays transparent, because the fade-in is only reached
			// through the load callback.
			if (null == soft_) {
				return;
			}
			this.soft = soft_;

			UISprite alphaComp = this.transform.GetComponent<UISprite>();
			Color alphaColor = alphaComp.color;
			alphaColor.a = 0;
			alphaComp.color = alphaColor;


			LoadImage();
		}

		private void LoadImage()
		{
			NorridorAssetBundleLoader.Instance.LoadPCSoftImageThumb(new AssetBundleLoader.Callback(r => {
				if (r.errorCode == ErrorCode.Success) {
					image.mainTexture = (Texture2D)r.mainAsset; 
				} else if (r.errorType == ErrorHandleType.Retryable) {
					if (--retryCount >= 0) {
						// Invoke looks the method up by name, so renaming LoadImage silently stops
						// retries.
						Invoke("LoadImage", 5);
						Debug.Log ("Retrying...");
					} else {
						Debug.LogWarning ("Retry Over");
					}
				}

				// The fade runs after success and after any failure, so the tile appears even
				// without an image; Unity's null check skips it once the component is destroyed.
				if (null != this) {
					TweenAlpha.Begin ( this.gameObject, 0.2f, 1f);
				}
			}), this.soft, this.gameObject);
		}

		#region Common Method
		
		/// <summary>
		/// タップイベントを通知する
		/// </summary>
		private void OnClick()
		{
			// The placeholder tiles that fill the last row hold no title.
			if (null == soft) {
				return;
			}
			var dataTransfer=SceneDataTransfer<CharacterSelectDataTransfer>.Instance;
			dataTransfer.selectedSoft = soft;
			dataTransfer.softTexture = (Texture2D)image.mainTexture;

			dataTransfer.TransferScene("CharacterSelect");
		}
		#endregion
	}
}
