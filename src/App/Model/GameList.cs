/*
 * Holds the Game records of an API response and narrows or reorders them. Each filter and the sort
 * build a new GameList and leave this one unchanged, so calls can be chained. ClearStageMaxNumber
 * chains the clear-flag filter with a scan for the largest stage_id. The overrides connect the
 * type to APIResponse: a cache key, SetList, and factories that hand off to base helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ZDataBase;

namespace App.Model
{
  public class GameList : APIResponse
	{
		/// <summary>
		/// Starts as an empty list so filters work on a default-constructed instance.
		/// </summary>
		public List<Game> items = new List<Game>();
		public GameList() { }
		/// <summary>
		/// Keeps the given list reference itself, without copying it.
		/// </summary>
		public GameList(List<Game> items_) { this.items = items_;  }
		
		public GameList SelectByStage(int stageId)
		{
			return new GameList(items.Where(n => n.stage_id == stageId).ToList());
		}

		public GameList SelectByCharacter(int characterId)
		{
			return new GameList(items.Where(n => n.character_id == characterId).ToList());
		}

		public GameList SelectByClearFlag(AppModel.Bool cleared)
		{
			return new GameList(items.Where(n => n.clear_flag == cleared).ToList());
		}

		public GameList SortByHighScoreDescending()
		{
			return new GameList(items.OrderByDescending(n => n.high_score).ToList());
		}

		/// <summary>
		/// Example: cleared games with stage_id 3, 7 and 5 give 7. With no cleared games the result
		/// is 0, and so are stage_ids at or below 0.
		/// </summary>
		public int ClearStageMaxNumber()
		{
			GameList clearedGames = SelectByClearFlag(AppModel.Bool.True);
			int maxStageNumber = 0;
			foreach(var clearedGame in clearedGames.items)
			{
				if(maxStageNumber < clearedGame.stage_id)
					maxStageNumber = clearedGame.stage_id;
			}
			return maxStageNumber;
		}

		protected override string GetCacheKey()
		{
			return "c_game_list";
		}
		/// <summary>
		/// Clears first, so a repeated call replaces the contents instead of appending. The cast
		/// throws if the array is not a Game[].
		/// </summary>
		protected override void SetList(AppModel[] items_) { items.Clear(); items.AddRange((Game[])items_); }
		public override APIResponse CreateNew(WWW www)
		{
			return CreateWithList<GameList, Game>(www);
		}
		public override APIResponse CreateNew(string jsonText)
		{
			return CreateWithList<GameList, Game>(jsonText);
		}
		public override APIResponse CreateFromCache(string id)
		{
			return CreateFromCacheById<GameList>(id);
		}
	}
}
