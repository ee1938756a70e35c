/*
 * Builds server image requests for PC software, characters, games and the start screen, then hands
 * them to the base AssetBundleLoader. Each public method takes an image kind and a version number
 * from a model record. A private helper then formats a query with the escaped session ID, derives
 * a file name and URL from the API path and query, and calls Load for a single bundle. The version
 * passed to Load is the record's last-changed time cast to int, so a changed time gives a
 * different version for the same query.
 */
using UnityEngine;

namespace App.Data
{
	public class NorridorAssetBundleLoader : AssetBundleLoader
	{
		public static NorridorAssetBundleLoader Instance
		{
			get
			{
				return SingletonHelper<NorridorAssetBundleLoader>.GetInstance(false, false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void LoadPCSoftImageOriginal(AssetBundleLoader.Callback callback, App.Model.PCSoft soft, object owner)
		{
			// The long last_changed_time_original is cast to int; a value above int.MaxValue wraps
			// instead of throwing, unless the build enables checked arithmetic.
			this.LoadPCSoftImage(callback, soft.pc_soft_id, "original", (int)soft.last_changed_time_original, owner);
		}

		public void LoadPCSoftImageThumb(AssetBundleLoader.Callback callback, App.Model.PCSoft soft, object owner)
		{
			this.LoadPCSoftImage(callback, soft.pc_soft_id, "thumb", (int)soft.last_changed_time_thumb, owner);
		}

		private void LoadPCSoftImage(AssetBundleLoader.Callback callback, int pcSoftId, string type, int bundleVersion, object owner)
		{
			string query = "sid={0}&pc_soft_id={1}&img_type={2}";
			string api = "pc_soft/image";
			// Only Session.ID is URL-escaped, and the id and type go in as they are. For example,
			// id 12 with "thumb" gives sid=<escaped id>&pc_soft_id=12&img_type=thumb.
			query = string.Format(query, WWW.EscapeURL(App.Model.Session.ID), pcSoftId, type);
			// GenerateFileName works on the same api and query as the URL, and its result is
			// passed both to GenerateUrl and to Load.
			string filename = GenerateFileName(api, query);
			string url = GenerateUrl(api, filename, query);
			base.Load(callback, url, bundleVersion, true, filename, null, owner, AssetBundleLoader.BundleType.Single, false);
		}

		public void LoadCharacterImageOriginal(AssetBundleLoader.Callback callback, App.Model.Character character, object owner)
		{
			this.LoadCharacterImage(callback, character.character_id, "original", (int)character.last_changed_time_original, owner);
		}

		public void LoadCharacterImageThumb(AssetBundleLoader.Callback callback, App.Model.Character character, object owner)
		{
			this.LoadCharacterImage(callback, character.character_id, "thumb", (int)character.last_changed_time_thumb, owner);
		}

		private void LoadCharacterImage(AssetBundleLoader.Callback callback, int characterId, string type, int bundleVersion, object owner)
		{
			string query = "sid={0}&character_id={1}&img_type={2}";
			string api = "character/image";
			query = string.Format(query, WWW.EscapeURL(App.Model.Session.ID), characterId, type);
			string filename = GenerateFileName(api, query);
			string url = GenerateUrl(api, filename, query);
			base.Load(callback, url, bundleVersion, true, filename, null, owner, AssetBundleLoader.BundleType.Single, false);
		}

		public void LoadGameImageThumb(AssetBundleLoader.Callback callback, App.Model.Game game, object owner)
		{
			this.LoadGameImage(callback, game.game_id, "thumb", (int)game.last_changed_time_thumb, owner);
		}

		public void LoadGameImageBackground(AssetBundleLoader.Callback callback, App.Model.Game game, object owner)
		{
			this.LoadGameImage(callback, game.game_id, "background", (int)game.last_changed_time_background, owner);
		}

		/// <summary>
		/// This overload has no suffix in its name, unlike the thumb and background variants, and
		/// it loads the "original" image kind.
		/// </summary>
		public void LoadGameImage(AssetBundleLoader.Callback callback, App.Model.Game game, object owner)
		{
			this.LoadGameImage(callback, game.game_id, "original", (int)game.last_changed_time_original, owner);
		}

		private void LoadGameImage(AssetBundleLoader.Callback callback, int gameId, string type, int bundleVersion, object owner)
		{
			string query = "sid={0}&game_id={1}&img_type={2}";
			string api = "game/image";
			query = string.Format(query, WWW.EscapeURL(App.Model.Session.ID), gameId, type);
			string filename = GenerateFileName(api, query);
			string url = GenerateUrl(api, filename, query);
			base.Load(callback, url, bundleVersion, true, filename, null, owner, AssetBundleLoader.BundleType.Single, false);
		}

		public void LoadStartImage(AssetBundleLoader.Callback callback, int bundleVersion, object owner)
		{
			string query = "sid={0}&cache={1}";
			string api = "start/image";
			// The cache value is fixed at 0, so the query varies only with the session ID, and the
			// version comes from the caller instead of a model record.
			query = string.Format(query, WWW.EscapeURL(App.Model.Session.ID), 0);
			string filename = GenerateFileName(api, query);
			string url = GenerateUrl(api, filename, query);
			base.Load(callback, url, bundleVersion, true, filename, null, owner, AssetBundleLoader.BundleType.Single, false);
		}
	}
}
