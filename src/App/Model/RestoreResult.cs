/*
 * Parses a restore reply carrying a session id, and in the WWW overload stores that id in Session.
 * The string overload only parses, and the list and cache hooks throw.
 */
using System;
using UnityEngine;

namespace App.Model {
	public class RestoreResult : APIResponse {
		public string sid;

		public RestoreResult() {
		}

		override protected string GetCacheKey() {
			return null;
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			// The id is saved before the response is returned, so callers see Session.ID already
			// updated.
			var response = APIResponse.Create<RestoreResult>(www);
			response.SaveSessionId();
			return response;
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<RestoreResult>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Leaves Session.ID as it was when the request failed or sid is null or empty, so a bad
		/// restore does not wipe an existing session.
		/// </summary>
		private void SaveSessionId() {
			if (Success && !string.IsNullOrEmpty(sid)) {
				Session.ID = sid;
			}
		}
	}
}
