/*
 * Runs one puzzle play. Start takes the game, fruit counts and character from GameDataTransfer.
 * GameStart then asks the server to start the game and, on success, starts the level with a score
 * coefficient. The play component reports back through OnGameCleared, OnGameOver, OnContinue and
 * OnQuit. Clear and game over send the score through FinishGame and pass the result, character and
 * soft to the GameResult scene; quit returns to ItemStageSelect.
 */
using UnityEngine;
using App.Widget;
using App.Model;
using App.Data;
using Norridor;

namespace App.Controller
{
	using Character = App.Model.Character;
	
	public class GameController : SceneController<GameController>
	{
		public GamePlay gamePlay;
		
		private Game game;

		public ContinueBox continueBox;

		private int starFruits;
		private int miracleFruits;

		private PlayGameResult playGameResult;

		private Character selectedCharacter;
		
		public override void Start ()
		{
			
			var game = GameDataTransfer.Instance.playGame;
			starFruits = GameDataTransfer.Instance.starFruits;


			selectedCharacter = GameDataTransfer.Instance.selectedCharacter;
			
			miracleFruits = GameDataTransfer.Instance.miracleFruits;
			
			if (game != null)
            {
                this.game = game;
            }
            else
            {
                // Without a transferred game, a new Game with game_id 1 is played.
                this.game = new Game();
                this.game.game_id = 1;
            }

			GameStart();
		}

		public void GameStart(){
			// Sends the game id and the star fruit count read in Start; the reply goes to
			// PlayGameCallback.
			NorridorApi.Instance.PlayGame(PlayGameCallback
			                             , this.game.game_id
			                             , starFruits);
		}

		
		private void PlayGameCallback (APIResponse response)
		{
			if(ValidateResponseWhileStartup(response)){
				playGameResult = (PlayGameResult)response;
	 
				// The server's bonus coefficient is used only when a star fruit was spent. With
				// starFruits 0 the coefficient stays 1.0 whatever the server returned.
				var coefficient = 1.0f;
				if (starFruits > 0){
					coefficient = playGameResult.star_fruits_bonus_coefficient;
				}
				
				gamePlay.StartLevel(this.game.stage_id, coefficient);
			}
			// Closes Loading whether or not validation passed.
			Loading.Close();
		}
		
		public void SendGameResult(bool clearFlag){
			// The session token and the score are read at the moment of sending.
			var game_hash = Session.GameToken;
			var score = gamePlay.Score;

			// The lambda captures clearFlag, so the callback knows which outcome it is reporting.
			NorridorApi.Instance.FinishGame((resp)=>{
				FinishGameListCallback(resp, clearFlag);
			} 
			                               , this.game.game_id
			                               , score
			                               , game_hash
			                               , clearFlag);
	
		}

		private void FinishGameListCallback (APIResponse response, bool clearFlag)
		{
			if(ValidateResponseWhileStartup(response)){
				var result = (FinishGameResult)response;
				GotoGameResult(result, clearFlag);
			}
		}

		/// <summary>
		/// Skips the server and goes straight to the result scene as a clear with score 100.
		/// </summary>
		public void DebugButtonHandler(){
			FinishGameResult result = new FinishGameResult();
			result.score = 100;
			GotoGameResult(result, true);
		}

		public void GotoGameResult(FinishGameResult gameResult, bool clearFlag){
			var gdt = GameResultDataTransfer.Instance;
			gdt.selectedCharacter = selectedCharacter;
			gdt.playGame = this.game;
			gdt.softTexture = GameDataTransfer.Instance.softTexture;
			gdt.selectedSoft = GameDataTransfer.Instance.selectedSoft;
            // The shown score is the one in FinishGameResult, which after a real play comes from
            // the server reply.
            gdt.score = gameResult.score;
			gdt.clear_flag = clearFlag;
			gdt.TransferScene("GameResult");
		}


		
		public void OnGameCleared()
		{
			Debug.Log("OnGameCleared");
			SendGameResult(true);		
		}
		
		public void OnContinue()
		{
			Debug.Log("OnContinue");
			continueBox.Show(this.game.game_id, (r) =>
			{
				// The continue box supplies extra time and extra moves, which are added to the
				// current play.
				gamePlay.Continue(r.time_limit_plus, r.move_limit_plus);
			});
		}

		public void OnGameOver()
		{
			SendGameResult(false);		
		}

		public void OnQuit()
		{
			// Quitting sends no result and returns to stage select with the same soft, texture and
			// character.
			var gdt = ItemStageSelectDataTransfer.Instance;
			gdt.selectedSoft = GameDataTransfer.Instance.selectedSoft;
			gdt.softTexture = GameDataTransfer.Instance.softTexture;
			gdt.selectedCharacter = GameDataTransfer.Instance.selectedCharacter;
			gdt.TransferScene("ItemStageSelect");
		}
		
		public void OnNoUse()
		{
			// Goes to the result scene as a failure with score 100, without calling FinishGame.
			var result = new FinishGameResult();
			result.score = 100;
			GotoGameResult(result, false);
		}
	}
}
