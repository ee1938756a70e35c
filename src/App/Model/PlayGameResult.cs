/*
 * Parses the reply to a play-game request: the cherry count, next recovery time, a game token and
 * a bonus coefficient. Only the WWW overload copies the token into Session; there is no cache key,
 * and the list and cache hooks throw.
 */
using System;
using UnityEngine;

namespace App.Model {
	public class PlayGameResult : APIResponse {
		public int cherry;
		public int next_cherry_recovery_time;
		public string game_token;
		public float star_fruits_bonus_coefficient;

		public PlayGameResult() {
		}

		override protected string GetCacheKey() {
			return null;
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			var response = APIResponse.Create<PlayGameResult>(www);
			// Session keeps this raw token, and later reads of Session.GameToken return it hashed
			// together with the session id.
			Session.GameToken = response.game_token;
			return response;
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<PlayGameResult>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			throw new System.NotImplementedException();
		}
	}
}
