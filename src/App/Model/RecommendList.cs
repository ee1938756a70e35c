/*
 * Wraps recommendation entries parsed from the API and cached under "c_recommend_list".
 * PCSoftList.OrderByRecommendScore sorts these by rank, highest first, to order software.
 */
using UnityEngine;

namespace App.Model {
	public class RecommendList: APIResponse 
	{
		public Recommend[] items;
		
		public RecommendList() {
		}

		public RecommendList(Recommend[] items_) {
			items = items_;
		}

		override protected string GetCacheKey() {
			return "c_recommend_list";
		}

		override protected void SetList(AppModel[] items_) {
			items = (Recommend[])items_;
		}
		
		public override APIResponse CreateNew(WWW www) {
			return APIResponse.CreateWithList<RecommendList, Recommend>(www);
		}
		
		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.CreateWithList<RecommendList, Recommend>(jsonText);
		}
		
		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<RecommendList>();
		}
	}
	
	public class Recommend : AppModel
	{
		/// <summary>
		/// A higher rank places the software earlier in the recommended order.
		/// </summary>
		public int rank;
		public int pc_soft_id;
	}
}
