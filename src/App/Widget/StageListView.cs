/*
 * Runs the stage select screen. It builds one tile per stage and sets each tile's status from the
 * cleared stage number. It keeps one tile selected and shows that stage's number, high score,
 * requirement text and main image. Taps arrive through TapNotification, which checks the stage,
 * plays a sound, moves the selection and refreshes the side panel. Initialize sets gameList,
 * clearStage, selectedStageNum and stageListItemViews, which every later call reads, so it must
 * run before any tap.
 */
using App.Model;
using App.Data;
using SALib;

using UnityEngine;
using System;
using System.Collections;

namespace App.Widget
{
	public class StageListView : SingletonWidget<StageListView>
	{
		public GameObject stagePrefab;

		public UITexture mainStageImage;

		public UITexture fullScreenImage;

		public UILabel stageNumLabel;

		public UILabel conditionLabel;
		
		public UILabel hightScoreLabel;

		private SoundManageSE soundManageSE;

		private ArrayList stageListItemViews;

		private GameList gameList;

		private int selectedStageNum;

		private int clearStage;

		private Game selectedGame;

		private int retryCount = 5;


		public void Initialize(GameStageList gameStageList, GameList gameList_, int clearStage_)
		{
			// Returning here keeps the old grid and state.
			if(gameStageList.items == null)
			{
				return;
			}

			var grid = GetComponentInChildren<UIGrid>();
			grid.transform.RemoveChildren();

			this.gameList = gameList_;

			this.clearStage = clearStage_;

			// UpdateStageListView reads this list at index stage_id minus 1, so stages must arrive
			// in order starting at stage 1.
			this.stageListItemViews = new ArrayList();
			foreach(var item in gameStageList.items)
			{
				var go = (GameObject)Instantiate(stagePrefab);
				var stageListItemView = go.GetComponent<StageListItemView>();
				grid.transform.AddChild(go);

				//item(gameStage)から、StageIdが合致する
				Game game = null;
				// The tile gets the first game for this stage, or null if there is none.
				GameList gl = gameList.SelectByStage(item.stage_id);
				if (gl.items.Count > 0 ){
					game = gl.items[0];
				}
				stageListItemView.Initialize(item, game);
		
				//ステージステータスの更新
				kStageContentsStatus status = kStageContentsStatus.Desabled;
				// With clearStage 3, stages 1 to 3 are Normal, stage 4 is Lock, and stage 5 and
				// above are Desabled.
				if(item.stage_id <= clearStage)
				{
					status = kStageContentsStatus.Normal;
				}
				else if(item.stage_id == (clearStage + 1))
				{
					status = kStageContentsStatus.Lock;
				}
				stageListItemView.SetStatus(status);

				// The initial selection is the stage after the cleared one, capped at 10:
				// clearStage 0 selects stage 1, and clearStage 12 selects stage 10.
				int selectedNum = this.clearStage + 1;

				//ステージ選択は10まで。
				if( 10 <　selectedNum ){

					selectedNum = 10;
				}

				//選択ステージ番号に該当するステージを選択状態にする。
				if(item.stage_id == selectedNum)
				{
					stageListItemView.IsSelected(true);
					this.selectedStageNum = item.stage_id;
					//リストで選択
					UpdateMainContents(item);
				}

				this.stageListItemViews.Add(stageListItemView);

				Debug.Log("*** stage_id : " + item.stage_id + ", clearStage : " + clearStage + ", status : " + status + ", items : " + stageListItemViews.Count);
			}
		
			grid.Reposition();	
			

			// Looked up on this object only, and only once.
			if(null == soundManageSE)
			{
				soundManageSE = transform.GetComponent<SoundManageSE>();
			}
		}

		/// <summary>
		/// アイテムがタップさた場合のイベント通知
		/// </summary>
		/// <param name="selectStage">Select stage.</param>
		public void TapNotification(GameStage selectStage)
		{
			// Rejected taps play no sound and change nothing.
			if (!CheckUpdate( selectStage )) {
				return;
			}

			
			soundManageSE.SoundButtonSE();

			UpdateStageListView( selectStage );
			UpdateMainContents( selectStage );
		}

		private bool CheckUpdate(GameStage selectStage){

			if (null == selectStage) {
				return false;
			}

			int stageId = selectStage.stage_id;

			//選択中のステージと同じだったらupdateしない。
			if (stageId == this.selectedStageNum) {
				// Tapping the stage that is already selected does nothing.
				return false;
			}

			//今何面？
			if (stageId > this.clearStage + 1) {
				// With clearStage 3, taps on stages 1 to 4 pass and stage 5 and above are ignored.
				return false;
			}
			
			return true;
		} 

		private void UpdateStageListView( GameStage selectStage){

			// The new tile is selected before the old one is cleared, and selectedStageNum is
			// updated only after both, because it indexes the old tile.
			int selectedStageId = selectStage.stage_id;	//開始止まりのステージ面

			//next stage
			StageListItemView nextStageView = (StageListItemView)this.stageListItemViews[ selectedStageId - 1];
			nextStageView.IsSelected(true);

			//unselect stage.
			StageListItemView stageListItemView = (StageListItemView)this.stageListItemViews[ this.selectedStageNum - 1];
			stageListItemView.IsSelected(false);
			
			this.selectedStageNum = selectedStageId;
		}

		/// <summary>
		/// ステージ情報を右側に配置してある部分にアップデート。
		/// </summary>
		/// <param name="gameStage">Game stage.</param>
		private void UpdateMainContents( GameStage gameStage){

			Game game = null;

			//ステージから、ゲームを取ってくる。
			GameList gl = gameList.SelectByStage(gameStage.stage_id);
			if (gl.items.Count > 0 ){
				game = gl.items[0];
			}
		
			int stageNum = gameStage.stage_id;

			this.stageNumLabel.text = stageNum.ToString();
			
			int highScore = 0;
			if( null != game ){
			
				highScore = game.high_score;

				// selectedGame changes only when the stage has a game, so a stage without one
				// leaves the earlier game for RetryLoadMainImage and NowSelectedStage.
				this.selectedGame = game;
			}

			this.hightScoreLabel.text = highScore.ToString();

			string conditionText = GamePlay.GetRequirementText( gameStage.stage_id);

			this.conditionLabel.text = conditionText;

			Debug.Log("list cnt :" + this.stageListItemViews.Count + ", selectedStageNum : " + selectedStageNum);

			// Reads selectedStageNum, so callers set it before calling: Initialize sets it just
			// above, and TapNotification runs UpdateStageListView first. Only the Lock stage,
			// clearStage plus 1, counts as locked.
			bool isLock = ( this.selectedStageNum > this.clearStage );

			//"Lock"の表示、非表示の設定
			GameObject lockObj = mainStageImage.transform.FindChild("Lock").gameObject;
			lockObj.SetActive( isLock );


			//ロックがされていなかったらのみ画像を取得する。

			if( !isLock){
				LoadMainImage(game);
			}
		}


		#region リソース取得部分
		
		/// <summary>
		/// メイン画像をイメージにセット
		/// </summary>
		/// <param name="game">Game.</param>
		private void LoadMainImage(Game game)
		{
			if(null == game) 
			{
				return;
			}

			NorridorAssetBundleLoader.Instance.LoadGameImage(new AssetBundleLoader.Callback(r => {
				if (r.errorCode == ErrorCode.Success) {
					Texture2D caracterTex = (Texture2D)r.mainAsset;
					mainStageImage.mainTexture = caracterTex;
					fullScreenImage.mainTexture = caracterTex;

				} else if (r.errorType == ErrorHandleType.Retryable) {
					// retryCount is never reset, so the five retries cover every main image load
					// over the view's life.
					if (--retryCount >= 0) {
						// Invoke cannot pass arguments, so the retry reloads selectedGame, the
						// game of the most recent selection.
						this.Invoke("RetryLoadMainImage", 5);
						Debug.Log ("Retrying...");
					} else {
						Debug.LogWarning ("Retry Over");
					}
				}
				
			}), game, this.gameObject);
		}

		private void RetryLoadMainImage()
		{
			LoadMainImage(this.selectedGame);
		}
		#endregion

		/// <summary>
		/// Returns the game of the most recently selected stage that had one, or null if none has
		/// been set.
		/// </summary>
		public Game NowSelectedStage()
		{
			return this.selectedGame;
		}
	}
}
