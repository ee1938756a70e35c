/*
 * Shows the end of a play. Start reads the game, score, clear flag and character from
 * GameResultDataTransfer, fills the score and stage labels, and picks the clear or game-over
 * sound. On clear it plays the LWF end animation; on failure it removes the LWF objects and shows
 * the main UI at once. The puzzle image is then loaded into the animation with up to five retries.
 * Stages 1, 3 and 5 also send a code through eeafPlugin.CPA, and the popup buttons move on to
 * ItemStageSelect or Top.
 */
using UnityEngine;
using App.Data;
using App.Model;
using App.Widget;
using Norridor;

namespace App.Controller{
	using Character = App.Model.Character;
	
	public class GameResultController :SceneController<GameResultController>{
		public GameObject LWFCamera;
		public GameObject LWFObject;
		public LWFSampleObject lwfSampleObject;
		public UILabel resultLabel;
		public UILabel levelLabel;
		public UILabel scoreLabel;
		public GameObject mainCamera;
		public GameObject mainUIRoot;
		private Game playGame;
		public Character selectedCharacter;
		public AudioSource audioSource;
		public AudioSource audioSource_clearBGM;
		public AudioClip gameOverSound;
		public AudioClip gameClearSound;
		public GameObject okButton;

		/// <summary>
		/// Retries left for the puzzle image. It is decremented before the test, so 5 allows five
		/// retries (counts 4 down to 0), and the sixth failure logs Retry Over.
		/// </summary>
		private int retryCount = 5;
		
		public override void Start()
		{
            base.Start();

			this.playGame = GameResultDataTransfer.Instance.playGame;
			var score = GameResultDataTransfer.Instance.score;
			var clear_flag = GameResultDataTransfer.Instance.clear_flag;

			selectedCharacter = GameResultDataTransfer.Instance.selectedCharacter;
			
			// With no game there is nothing to show, so labels, audio, image loading and the CPA
			// call are skipped.
			if (this.playGame == null){
				return;
			}

            scoreLabel.text = score.ToString();
			levelLabel.text = this.playGame.stage_id.ToString();
			
			if(clear_flag){
				audioSource.clip = gameClearSound;
				audioSource_clearBGM.Play();
				// Only the clear path loads the animation; OkButtonHandler later shows mainUIRoot
				// and removes the animation.
				LWFObject.transform.GetComponent<LWFSampleObject>().Load();
				
			}else{
				audioSource.clip = gameOverSound;
				mainUIRoot.gameObject.SetActive(true);
				// Failure skips the animation, so its camera and object are destroyed right away.
				Destroy(this.LWFCamera);
				Destroy(this.LWFObject);
				resultLabel.text = "FAILED...";
			}
			
			audioSource.Play();
			
			Debug.Log(clear_flag);
			
			// パズル画像を取得！
			this.LoadImage(playGame);

			var stageCode = string.Empty;
			// Only stage ids 1, 3 and 5 map to a code (3, 4 and 5); any other stage sends nothing.
			switch(playGame.stage_id) {
			case 1:
				stageCode = "3";
				break;
			case 3:
				stageCode = "4";
				break;
			case 5:
				stageCode = "5";
				break;
			}

			if(!string.IsNullOrEmpty(stageCode)) {
				eeafPlugin.CPA(AppConfig.EeafCsid, stageCode, Session.Uid, string.Empty);
			}
		}
		
		private void LoadImage(Game game){

			NorridorAssetBundleLoader.Instance.LoadGameImage((r) => {
				if(r.errorCode == ErrorCode.Success){
					Texture2D texture = (Texture2D)r.mainAsset;
					// The texture is applied only when both the loaded asset and the target object
					// are present.
					if(texture != null && lwfSampleObject != null){
						lwfSampleObject.ChangeTexture(texture, "gameEndAnimation/LWF/gameEndAnimation/gazou");
					}
				}else if(r.errorType == ErrorHandleType.Retryable){
					if(--retryCount >= 0){
						// Calls RetryLoadImage by name after 5 seconds, which starts a fresh load
						// of the same game.
						Invoke("RetryLoadImage", 5);
						Debug.Log("Retrying...");
					}else{
						Debug.LogWarning("Retry Over");
					}
				}
			}, game, this.gameObject);


		}

		private void RetryLoadImage(){
			LoadImage(playGame);
		}
		
		public void OkButtonHandler(){
			Debug.Log("OkButtonHandler");
			
			gameObject.SetActive(true);
			mainUIRoot.gameObject.SetActive(true);
			
			Destroy(this.LWFCamera);
			Destroy(this.LWFObject);
			Destroy(okButton);
		}
        public override void PopupRightButtonHandler()
        {
			// The right button goes back to stage select carrying the same soft, texture and
			// character.
			var gdt = ItemStageSelectDataTransfer.Instance;
			gdt.selectedSoft = GameResultDataTransfer.Instance.selectedSoft;
			gdt.softTexture = GameResultDataTransfer.Instance.softTexture;
			gdt.selectedCharacter = selectedCharacter;
			gdt.TransferScene("ItemStageSelect");
        }
        public override void PopupLeftButtonHandler()
        {
			GoToScene("Top");
        }
	}
}
