/*
 * Wraps a list of ranking entries, each pairing a rank with a pc_soft_id, parsed through the
 * generic list helpers and cached under "c_ranking_list".
 */
using UnityEngine;

namespace App.Model {
	public class RankingList: APIResponse 
	{
		public Ranking[] items;
		
		public RankingList() {
		}

		public RankingList(Ranking[] items_) {
			items = items_;
		}

		override protected string GetCacheKey() {
			return "c_ranking_list";
		}

		override protected void SetList(AppModel[] items_) {
			// Replaces the array reference; the cast throws unless the runtime array is a
			// Ranking[].
			items = (Ranking[])items_;
		}
		
		public override APIResponse CreateNew(WWW www) {
			return APIResponse.CreateWithList<RankingList, Ranking>(www);
		}
		
		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.CreateWithList<RankingList, Ranking>(jsonText);
		}
		
		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<RankingList>();
		}
	}
	
	public class Ranking : AppModel
	{
		public int rank;
		public int pc_soft_id;
	}
}
