/*
 * Renders one stage tile: number, status labels, background sprites and a thumbnail. StageListView
 * creates the tile and calls Initialize, which starts the thumbnail load, then SetStatus. Later it
 * calls IsSelected as the selection moves. Taps go to the parent StageListView found in Start. The
 * load callback reads contentsStatus as it stands when the callback runs, and hides the lock
 * overlay only for Normal tiles.
 */
using UnityEngine;

using App.Controller;
using App.Model;
using App.Data;

namespace App.Widget
{
	public class StageListItemView : Widget
	{
		public UILabel statusLabel_en;
		
		public UILabel statusLabel_ja;

		public UILabel stageNumberLabel;
	
		public UISprite statusBg;
	
		public UISprite stageNumBg;

		public UITexture textureImage;

		private StageListView stageListView;

		private kStageContentsStatus contentsStatus;

		private GameStage gameStage;

		private Game game;

		/// <summary>
		/// Each retryable failure decrements this before the check, giving five retries 5 seconds
		/// apart.
		/// </summary>
		private int retryCount = 5;

		public void Start()
		{
			// Takes the first StageListView on the parent; if the parent has none, indexing the
			// empty array throws.
			this.stageListView = this.transform.parent.transform.GetComponents<StageListView>()[0];
		}

		public void Initialize(GameStage gameStage_, Game game_)
		{
			this.gameStage = gameStage_;
			this.game = game_;
			this.stageNumberLabel.text = "" + gameStage_.stage_id; 

			//画像の取得
			LoadImage();
		}

		private void LoadImage()
		{
			// Tiles without a matching game skip the load and keep the prefab image or the lock
			// image set by SetStatus.
			if (this.game == null) {
				Debug.Log ("********* game object null.");
				return;
			}
			NorridorAssetBundleLoader.Instance.LoadGameImageThumb(new AssetBundleLoader.Callback(r => {
				if (r.errorCode == ErrorCode.Success) {

					// Only Normal tiles lose the lock overlay; Lock and Desabled tiles keep it
					// over the thumbnail.
					if(this.contentsStatus == kStageContentsStatus.Normal){

						//ステージ素材の中にあるロックのオブジェクトを無効にする。
						GameObject lockObj = textureImage.transform.FindChild("overlay_lock").gameObject;
						lockObj.SetActive( false );
					}

					textureImage.mainTexture = (Texture2D)r.mainAsset; 
				} else if (r.errorType == ErrorHandleType.Retryable) {
					if (--retryCount >= 0) {
						// Invoke looks the method up by name, so LoadImage must keep this name.
						Invoke("LoadImage", 5);
						Debug.Log ("Retrying...");
					} else {
						Debug.LogWarning ("Retry Over");
					}
				}
			}), this.game, this.gameObject);
		}

		/// <summary>
		/// The defaults describe a cleared tile: normal backgrounds, the CLEAR! label and no image
		/// swap. Lock switches to the Japanese label and the lock image. Desabled does the same and
		/// also uses the disabled backgrounds and shows the disabled overlay.
		/// </summary>
		public void SetStatus(kStageContentsStatus status)
		{
			string numBgName = "numberBg_normal";
			string titleBgName = "titleBg_normal";
			string imageName = string.Empty;
			this.statusLabel_en.text = "CLEAR!";
			{
				bool isNormal = true;
				if(status == kStageContentsStatus.Desabled){
					
					numBgName = "numberBg_disable";
					titleBgName = "titleBg_disable";
					this.statusLabel_ja.text = "選択不可";
					isNormal = false;
					imageName = "lockImage";

					//ステージ素材の中にある選択不可のオブジェクトを有効。
					GameObject desabledObj = textureImage.transform.FindChild("overlay_desable").gameObject;
					desabledObj.SetActive(true);
				}
				else if(status == kStageContentsStatus.Lock){
					
					this.statusLabel_ja.text = "選択可";
					isNormal = false;
					imageName = "lockImage";
				}

				this.statusLabel_en.gameObject.SetActive(isNormal);
				this.statusLabel_ja.gameObject.SetActive(!isNormal);
			}


			this.stageNumBg.spriteName = numBgName;
			this.statusBg.spriteName = titleBgName;

			//imageNameがある！
			if( 0 < imageName.Length){
				// Resources.Load combined with the as cast gives null when no texture is at that
				// path.
				Texture2D texture = Resources.Load("Textures/ItemStageSelect/" + imageName)as Texture2D; 
				textureImage.mainTexture = texture;
			}

			// Set last so that IsSelected and the load callback read the new status.
			contentsStatus = status;
		}

		/// <summary>
		/// Selected tiles get the selected backgrounds and PLAY!. An unselected Lock tile goes back
		/// to the Japanese label. Any other unselected tile gets the normal backgrounds and CLEAR!,
		/// including a Desabled tile.
		/// </summary>
		public void IsSelected(bool isSelected)
		{
			Debug.Log ("contentsStatus : " + contentsStatus + ", isSelected : " + isSelected);

			string numBgName = "numberBg_normal";
			string titleBgName = "titleBg_normal";

			this.statusLabel_en.text = "CLEAR!";

			bool isNormal = true;

			if( isSelected)
			{
				numBgName = "numberBg_selected";
				titleBgName = "titleBg_selected";
				this.statusLabel_en.text = "PLAY!";
			}
			else if( this.contentsStatus == kStageContentsStatus.Lock )
			{
				this.statusLabel_ja.text = "選択可";
				isNormal = false;
			}

			this.statusLabel_en.gameObject.SetActive(isNormal);
			this.statusLabel_ja.gameObject.SetActive(!isNormal);

			this.stageNumBg.spriteName = numBgName;
			this.statusBg.spriteName = titleBgName;
		}

		public kStageContentsStatus GetStageStatus()
		{
			return this.contentsStatus;
		}


		#region Common Method
		
		/// <summary>
		/// タップイベントを通知する
		/// </summary>
		private void OnClick()
		{
			// The list decides whether this stage may be selected.
			this.stageListView.TapNotification(this.gameStage);
		}
		#endregion
	}
}
