/*
 * Wraps the player's play-history entries parsed from the API and cached under
 * "c_play_history_list". PCSoftList.OrderByPlayDate reads these entries to order software by
 * last_played_time.
 */
using UnityEngine;

namespace App.Model {
	public class PlayHistoryList: APIResponse 
	{
		public PlayHistory[] items;
		
		public PlayHistoryList() {
		}

		public PlayHistoryList(PlayHistory[] items_) {
			items = items_;
		}

		override protected string GetCacheKey() {
			return "c_play_history_list";
		}

		override protected void SetList(AppModel[] items_) {
			// Replaces the array reference outright; the runtime array must be a PlayHistory[].
			items = (PlayHistory[])items_;
		}
		
		public override APIResponse CreateNew(WWW www) {
			return APIResponse.CreateWithList<PlayHistoryList, PlayHistory>(www);
		}
		
		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.CreateWithList<PlayHistoryList, PlayHistory>(jsonText);
		}
		
		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<PlayHistoryList>();
		}
	}
	
	/// <summary>
	/// Links a software id to the Unix-style timestamp of its last play.
	/// </summary>
	public class PlayHistory : AppModel
	{
		public int pc_soft_id;
		public long last_played_time;
	}
}
