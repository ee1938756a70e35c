/*
 * Holds the catalogue of PC software records returned by the API and builds reordered or filtered
 * copies of it. Each Order/Select method returns a new PCSoftList and leaves `items` as it was, or
 * returns null when `items` is null. The recommend and play-history orders join another response's
 * entries to these records by pc_soft_id. SetList refills the existing list, and the
 * CreateNew/CreateFromCache overloads hand parsing and caching under "c_pc_soft_list" to the
 * generic APIResponse helpers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace App.Model {
	public class PCSoftList : APIResponse
	{
		/// <summary>
		/// Starts as an empty list rather than null, so SetList can Clear and AddRange on a
		/// default-constructed instance.
		/// </summary>
		public List<PCSoft> items = new List<PCSoft>();

		public enum Order {
			ReleaseDate, RecommendScore, PlayDate, Ranking, AtoZ
		}

		public PCSoftList() {
		}

		/// <summary>
		/// Keeps the caller's list reference as the new backing list.
		/// </summary>
		public PCSoftList(List<PCSoft> items_) {
			items = items_;
		}

		public PCSoftList OrderByReleaseDate() {
			if (items == null) return null;
			// Newest published_time comes first; LINQ ordering is stable, so records with equal
			// times keep their current relative order.
			var newList = items.OrderByDescending(n => n.published_time).ToList();
			return new PCSoftList(newList);
		}

		/// <summary>
		/// The result follows the recommendation ranking, not this list. Records missing from
		/// recommendList are dropped, and recommendations with no matching record are skipped. For
		/// example, recommendations (id 7, rank 3) and (id 9, rank 1) give [7, 9].
		/// </summary>
		public PCSoftList OrderByRecommendScore(RecommendList recommendList) {
			if (items == null) return null;
			var newList = new List<PCSoft>();
			foreach (var recommend in recommendList.items.OrderByDescending(n => n.rank)) {
				// Only the first matching record is taken, so a record repeated in `items` appears
				// once per recommendation.
				var pcSoft = items.Where(n => n.pc_soft_id == recommend.pc_soft_id);
				if (pcSoft.Count() != 0) newList.Add(pcSoft.First());
			}
			return new PCSoftList(newList);
		}

		/// <summary>
		/// Same join as OrderByRecommendScore, but ordered by the most recent last_played_time
		/// first; software never played is left out.
		/// </summary>
		public PCSoftList OrderByPlayDate(PlayHistoryList playHistoryList) {
			if (items == null) return null;
			var newList = new List<PCSoft>();
			foreach (var history in playHistoryList.items.OrderByDescending(n => n.last_played_time)) {
				var pcSoft = items.Where(n => n.pc_soft_id == history.pc_soft_id);
				if (pcSoft.Count() != 0) newList.Add(pcSoft.First());
			}
			return new PCSoftList(newList);
		}

		public PCSoftList SelectByGenre(Genre genre) {
			if (items == null) return null;
			// genre_ids is split on commas and each token is compared as exact text. For example,
			// "2,12" matches genre 2 and genre 12 but not genre 1, and "2, 12" yields the token "
			// 12", which does not equal "12".
			var list = items.Where(n => n.genre_ids.Split(',').Contains(genre.genre_id.ToString()));
			return new PCSoftList(list.ToList());
		}

		public PCSoftList OrderByAtoZ() {
			if (items == null) return null;
			Debug.Log("######SelectByAtoZ");
			// Ascending by pc_soft_ruby using the default string comparer.
			var newList = items.OrderBy(n => n.pc_soft_ruby).ToList();
			return new PCSoftList(newList);
		}

		override protected string GetCacheKey() {
			return "c_pc_soft_list";
		}

		/// <summary>
		/// Refills the same list instance instead of replacing it. The array must really be a
		/// PCSoft[], or the cast throws InvalidCastException.
		/// </summary>
		override protected void SetList(AppModel[] items_) {
			items.Clear();
			items.AddRange((PCSoft[])items_);
		}

		public override APIResponse CreateNew(WWW www) {
			return APIResponse.CreateWithList<PCSoftList, PCSoft>(www);
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.CreateWithList<PCSoftList, PCSoft>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<PCSoftList>();
		}
	}

	/// <summary>
	/// One software entry: published_time drives the release-date order, pc_soft_ruby the A-to-Z
	/// order, and genre_ids holds comma-separated genre ids.
	/// </summary>
	public class PCSoft : AppModel
	{
		public int pc_soft_id;
		public string pc_soft_name;
		public string pc_soft_ruby;
		public int brand_id;
		public string genre_ids;
		public string description;
		public long published_time;
		public int play_count;
		public long last_changed_time_thumb;
		public long last_changed_time_original;
	}
}
