/*
 * Parses the reply to a favourite-setting request into its game_id; it has no cache key, and the
 * list and cache hooks throw.
 */
using System;
using UnityEngine;

namespace App.Model {
	public class SetFavoriteResult : APIResponse {
		public int game_id;

		public SetFavoriteResult() {
		}

		override protected string GetCacheKey() {
			return null;
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			return APIResponse.Create<SetFavoriteResult>(www);
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<SetFavoriteResult>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			throw new System.NotImplementedException();
		}
	}
}
