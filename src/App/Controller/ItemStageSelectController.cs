/*
 * Lists the stages a character can play for one soft and starts a play. Start reads the character
 * and soft from ItemStageSelectDataTransfer and runs a chain: the stage list, then the soft's game
 * list filtered to the character, then the user. The user callback shows fruit and cherry counts
 * and closes the loading overlay. The play button rechecks the user's cherries, picks the game for
 * the selected stage, fills GameDataTransfer (including whether a star fruit is used) and loads
 * PazzleMain. Back returns to CharacterSelect with the same soft.
 */
using UnityEngine;
using App.Widget;
using App.Data;
using App.Model;
using Norridor;

namespace App.Controller
{
	public class ItemStageSelectController : SceneController<ItemStageSelectController>
	{
		public UILabel characterName;

		public StageListView stageListView;

		public UILabel starFruitsLabel;
		public UILabel miracleFruitsLabel;
		public StaminaGauge cherryGauge;
		public GameObject starFruitsDisableObj;
		public GameObject starFruitsEnableObj;
		public UIToggle starFruitsToggle;

		/// <summary>
		/// Mirrors starFruitsToggle through ChangeToggleStatus and becomes a starFruits count of 1
		/// or 0 for the game scene.
		/// </summary>
		private bool starFruitsToggleOn;

		
		private GameStageList gameStageList;
		
		private GameList gameList;


		private PCSoft selectSoft;
		/// <summary>
		/// Stays 0 when no character was transferred, because it is set only inside the null check
		/// below.
		/// </summary>
		private int selectedCharacter_id;
		private Character selectedCharacter;
		private int selectStage_id;

        private SoundManage soundManage;

		public override void Start()
		{
			base.Start();

			StartBGM();

			// This local shadows the field; the field is set only when a character was
			// transferred.
			Character selectedCharacter = ItemStageSelectDataTransfer.Instance.selectedCharacter;
			if(selectedCharacter != null){
				characterName.text = selectedCharacter.character_name;
				selectedCharacter_id = selectedCharacter.character_id;
				this.selectedCharacter = selectedCharacter;
			}

			selectSoft = ItemStageSelectDataTransfer.Instance.selectedSoft;

			if(selectSoft == null){
				MessageBox.ShowError(Localization.Get("unknown_error"), ErrorHandleType.Fatal);
			}

			Debug.Log("selectSoft_id : " + selectSoft.pc_soft_id + ", selectedCharacter_id : " + selectedCharacter_id);

			// ステージリストの取得
			NorridorApi.Instance.GetGameStageList(GetGameStageListCallback, false);

			
		}
		
		// ステージリストレスポンス取得
		private void GetGameStageListCallback(APIResponse response){
			if(ValidateResponseWhileStartup(response)){
				gameStageList = (GameStageList)response;

				// Runs only after the stage list arrived, so both lists are ready when
				// StageListView is initialized.
				NorridorApi.Instance.GetGameList(GetGameListCallback, selectSoft.pc_soft_id);
			}else{
				Loading.Close();
			}
		}


		
		private void GetGameListCallback (APIResponse response)
		{
			if(ValidateResponseWhileStartup(response)){
                gameList = (GameList)response;
                // Keeps only this character's games. The scene needs at least ten of them, or it
                // stops with a fatal error.
                gameList = gameList.SelectByCharacter(selectedCharacter_id);

                if (gameList.items.Count < 10)
                {
                    Debug.Log("*** ゲームが１０個ない  ゲームの個数 : " + gameList.items.Count + " , キャラクターID : " + selectedCharacter_id);
                    Loading.Close();

                    MessageBox.ShowError(Localization.Get("unknown_error"), ErrorHandleType.Fatal);
                    return;
                }

				// The highest cleared stage number is passed with both lists to StageListView.
				int clearMaxNumber = gameList.ClearStageMaxNumber();

                StageListView.Instance.Initialize(gameStageList, gameList, clearMaxNumber);
				
				
				
				
				//スターフルーツの所持数を取得して表示する
				NorridorApi.Instance.GetUser(GetUserCallback, false);
			}else{
				Loading.Close();
			}
		}



		/*
		 * ユーザー登録情報取得
		 */
		private void GetUserCallback(APIResponse response){
			if(ValidateResponseWhileStartup(response)){
				User user = (User)response;
				starFruitsLabel.text = user.star_fruits.ToString("000");
				miracleFruitsLabel.text = user.miracle_fruits.ToString("000");
				cherryGauge.Update();


				// With fewer than one star fruit the disabled object is shown instead of the
				// enabled one. For example, 0 fruits shows only starFruitsDisableObj.
				bool disable = (user.star_fruits < 1)? true : false;
				starFruitsDisableObj.SetActive(disable);
				starFruitsEnableObj.SetActive(!disable);
				
			}
			// Closes Loading on both outcomes, which ends the chain started in Start.
			Loading.Close();
		}
		
		private void ReloadUser()
		{
			NorridorApi.Instance.GetUser(GetUserCallback, false);
			// イベント重複発火防止のためここではゲームを進めに行かない
		}

		
		public void playButtonHandler(){
			Game playGame = stageListView.NowSelectedStage();
            
            if(playGame == null)
            {
				MessageBox.ShowError(Localization.Get("unknown_error"), ErrorHandleType.Fatal);
                return;
            }

			// Fetches the user again so the cherry check uses the current count, not the one on
			// screen.
			NorridorApi.Instance.GetUser(delegate(APIResponse response) {
				if(ValidateResponse(response)){
					var user = (User)response;
					// At least one cherry is needed to start. With 0, a message is shown and
					// nothing is transferred.
					if(user.cherry < 1){
						ShowErrorMessageBox("チェリーが足りません", ErrorHandleType.NotError);
						return;
					}
					
					Debug.Log("stage id : " + playGame.stage_id);
					// gameList is narrowed to the chosen stage, and its first game is played.
					gameList = gameList.SelectByStage(playGame.stage_id);
					
					// スター及びミラクルの処理は次のシーンで行う
					
					GameDataTransfer gdt = GameDataTransfer.Instance;
					gdt.playGame = gameList.items[0];
					// The toggle becomes a count: on sends 1 star fruit and off sends 0. Miracle
					// fruits are set to 0 here.
					gdt.starFruits = starFruitsToggleOn ? 1: 0;
					gdt.miracleFruits = 0;
					gdt.softTexture = ItemStageSelectDataTransfer.Instance.softTexture;
					
					gdt.selectedCharacter = selectedCharacter;
					
					
					gdt.selectedSoft = ItemStageSelectDataTransfer.Instance.selectedSoft;

					gdt.TransferScene("PazzleMain");
					StopBGM();
					Application.LoadLevel("PazzleMain");
				}
			}, false);

			
		}

		public void ChangeToggleStatus(){
			this.starFruitsToggleOn = starFruitsToggle.value;
		}

        public override void BackButtonHandler()
        {
			AppConfig.isNavigationPush = false;

			// Setting isNavigationPush to false stops CharacterSelect's Start from pushing its
			// name again. The current scene is then popped from the history, and the soft and
			// texture that CharacterSelect needs are handed back.
			AppConfig.sceneNames.RemoveAt(AppConfig.sceneNames.Count-1);
			string beforeSceenName =  AppConfig.sceneNames[AppConfig.sceneNames.Count-1] as string;
			CharacterSelectDataTransfer gdt = CharacterSelectDataTransfer.Instance;
			gdt.selectedSoft = selectSoft;
			gdt.softTexture = ItemStageSelectDataTransfer.Instance.softTexture;
			gdt.TransferScene("CharacterSelect");
        }

		private void OnBuyItemFinished(){
			ReloadUser();
		}
		
	}
}
