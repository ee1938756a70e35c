/*
 * Parses a reply carrying one last_changed_time value; it has no cache key, and the list and cache
 * hooks throw.
 */
using System;
using UnityEngine;

namespace App.Model {
	public class StartImageInfo : APIResponse {
		public long last_changed_time;

		public StartImageInfo() {
		}

		override protected string GetCacheKey() {
			return null;
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			return APIResponse.Create<StartImageInfo>(www);
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<StartImageInfo>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			throw new System.NotImplementedException();
		}
	}
}
