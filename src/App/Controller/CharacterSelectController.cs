/*
 * Drives a character picker for the soft chosen in the previous scene. Start reads the soft and
 * its texture from CharacterSelectDataTransfer, then requests the character, brand and genre
 * lists. The character callback builds one thumbnail per character and requests the game list. The
 * game-list callback shows the current page's clear status and requests the user, whose callback
 * fills the fruit counters and closes the loading overlay. page is a 1-based index into
 * characters, shared by UpdateChracter, GetChracter and PlayButtonHandler; the play button hands
 * the chosen character and soft to ItemStageSelect.
 */
using UnityEngine;
using App.Widget;
using App.Model;
using App.Data;
using Norridor;
namespace App.Controller
{
	public class CharacterSelectController : SceneController<CharacterSelectController>
	{
		public GameObject gridObj;
		public GameObject scrollViewObj;
		public UITexture softTexture;
		public ClearStatusManage clearStatusManage;
		public UILabel boxChracterName;
		/// <summary>
		/// 1-based index of the shown character, so page N means characters[N - 1]. Only
		/// UpdateChracter changes it, and only after a range check.
		/// </summary>
		private int page = 1;
		private Character[] characters;

		public UILabel titleLabel;
		public UILabel descriptionLabel;
		public UILabel makerLabel;
		public UILabel genreLabel;

		public UILabel starFruitsLabel;
		public UILabel miracleFruitsLabel;
		public StaminaGauge cherryGauge;

		private PCSoft soft;

		private GameList gameList;

		public override void Start ()
		{
			base.Start();
			Loading.Show();

			PCSoft selectedSoft = CharacterSelectDataTransfer.Instance.selectedSoft;
			if(selectedSoft != null){
				titleLabel.text = selectedSoft.pc_soft_name;
				// The description arrives with literal backslash-n pairs, which are turned into
				// real line breaks for the label.
				descriptionLabel.text = selectedSoft.description.Replace("\\n", "\n");
				soft = selectedSoft;
			}

			Texture2D texture = CharacterSelectDataTransfer.Instance.softTexture;
			if(texture != null){
				softTexture.mainTexture = texture;
			}
			// Without a soft there is no pc_soft_id to query, so the fatal error ends Start before
			// any request is made.
			if(soft == null){
				MessageBox.ShowError(Localization.Get("unknown_error"), ErrorHandleType.Fatal);
				return;
			}
			NorridorApi.Instance.GetCharacterList(GetCharacterListCallback, soft.pc_soft_id);
			// The brand and genre callbacks only fill their labels; closing Loading is left to the
			// character and user chain.
			NorridorApi.Instance.GetBrandList((r) => {
				if(ValidateResponseWhileStartup(r)){
					BrandList list = (BrandList)r;
					
					Brand brand = list.SelectByBrand_id(soft.brand_id);
					makerLabel.text = brand.brand_name;
				}
			}, false, false);
			NorridorApi.Instance.GetGenreList((r) => {
				if(ValidateResponseWhileStartup(r)){
					GenreList list = (GenreList)r;
					
					string genre = list.SelectByGenre_id(soft.genre_ids);
					
					genreLabel.text = genre;
				}
			}, false, false);
		}

		private void GetCharacterListCallback (APIResponse response)
		{
			if(ValidateResponse(response)){
				// The game list is requested first. Its callback calls UpdateChracter, which
				// returns early while characters is still null.
				NorridorApi.Instance.GetGameList(GetGameListCallback, soft.pc_soft_id);


				CharacterList list = (CharacterList)response;
				characters = list.items;
				UIGrid grid = gridObj.GetComponentInChildren<UIGrid>();
				grid.transform.RemoveChildren();
				foreach(Character character in characters){

					GameObject thumbnail = Instantiate(Resources.Load("Prefabs/CharacterThumbnail")) as GameObject;
					// Reparenting keeps the world scale, so localScale is reset to 1 before
					// grid.Reposition lays the thumbnails out.
					thumbnail.transform.parent = gridObj.transform;
					thumbnail.transform.localScale = new Vector3(1, 1, 1);
					
					ChracterListItemView view = thumbnail.GetComponent<ChracterListItemView>();
					view.Initialize(character);
					Debug.Log("*** chractor id : " + character.character_id + ", name : " + character.character_name);
				}
				grid.Reposition();
			}else{
				// On failure the overlay is closed here, because no later callback in the chain
				// runs.
				Loading.Close();
			}
		}

		private void GetGameListCallback (APIResponse response)
		{
			if(ValidateResponseWhileStartup(response)){
				gameList = (GameList)response;
                // Shows the clear status for the current page, which is 1 on first entry, once
                // both characters and gameList are set.
                UpdateChracter(page);

				NorridorApi.Instance.GetUser(GetUserCallback);
			}
		}

		/*
		 * ユーザー登録情報取得
		 */
		private void GetUserCallback(APIResponse response){
			if(ValidateResponseWhileStartup(response)){
				User user = (User)response;
				// Format 000 pads to three digits, so 7 shows as 007; larger values are not cut.
				starFruitsLabel.text = user.star_fruits.ToString("000");
				miracleFruitsLabel.text = user.miracle_fruits.ToString("000");
				cherryGauge.Update();
			}
			// Runs whether or not validation passed, which ends the overlay opened in Start.
			Loading.Close();
		}

		/// <summary>
		/// Refreshes only the fruit counters and gauge; OnBuyItemFinished calls it after a
		/// purchase.
		/// </summary>
		private void ReloadUser()
		{
			NorridorApi.Instance.GetUser(GetUserCallback, false);
		}

		public void UpdateChracter(int page_){
			Debug.Log("UpdateChracter " + page_);
			if(characters == null){
				return;
			}
			// Valid pages run from 1 to characters.Length. With 4 characters, 0 and 5 are ignored
			// and page keeps its old value.
			if(page_ <= 0 || page_ > characters.Length){
				return;
			}
			page = page_;



			Character character = characters[page - 1];
			boxChracterName.text = character.character_name;


			// Narrows the full game list to this character's games; their highest cleared stage
			// number drives clearStatusManage.
			GameList games = gameList.SelectByCharacter(character.character_id);


			// クリアステージの取得
			int clearMaxNumber = games.ClearStageMaxNumber();

			clearStatusManage.SetClearStatus(clearMaxNumber);
			
		}
		
		/// <summary>
		/// Needs characters to be loaded and uses the 1-based page kept by UpdateChracter.
		/// </summary>
		public Character GetChracter(){
			return this.characters[page - 1];
		}

		void TapCharectorImageHandler(){
		}

		public void PlayButtonHandler(){
			Debug.Log("page : " + page + ", characters.Length : " + characters.Length + ", selectSoft_id : " + soft.pc_soft_id);
			// Uses the same 1-to-Length check as UpdateChracter before indexing.
			if(page > characters.Length || page <= 0){
				return;
			}

			ItemStageSelectDataTransfer gdt = ItemStageSelectDataTransfer.Instance;

			var selectedCharacter = characters[page-1];
			gdt.selectedCharacter = selectedCharacter;

			gdt.selectedSoft = soft;

			// The texture passed on comes from the transfer that opened this scene, not from
			// softTexture.
			gdt.softTexture = CharacterSelectDataTransfer.Instance.softTexture;
			gdt.TransferScene("ItemStageSelect");
		}

		public override void BackButtonHandler()
		{
			GoToScene("Top");
		}



		private void OnBuyItemFinished()
		{
			ReloadUser();
		}
	}
}
