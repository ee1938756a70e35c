/*
 * A server list of game stages, cached under c_game_stage_list and built from WWW, JSON or the
 * cache through the APIResponse list helpers.
 */
using UnityEngine;

namespace App.Model
{
	public class GameStageList : APIResponse
	{
		public GameStage[] items;

		public GameStageList()
		{
		}

		public GameStageList(GameStage[] items)
		{
			this.items = items;
		}

		protected override string GetCacheKey()
		{
			return "c_game_stage_list";
		}

		protected override void SetList(AppModel[] items)
		{
			this.items = (GameStage[])items;
		}

		public override APIResponse CreateNew(WWW www)
		{
			return APIResponse.CreateWithList<GameStageList, GameStage>(www);
		}

		public override APIResponse CreateNew(string jsonText)
		{
			return APIResponse.CreateWithList<GameStageList, GameStage>(jsonText);
		}

		/// <summary>
		/// As in BrandList, the id is ignored and the list comes from a single cache entry.
		/// </summary>
		public override APIResponse CreateFromCache(string id)
		{
            return APIResponse.CreateFromCache<GameStageList>();
		}
	}
}
