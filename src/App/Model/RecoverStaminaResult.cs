/*
 * Parses the reply to a stamina-recovery request into its single stamina value; it has no cache
 * key, and the list and cache hooks throw.
 */
using System;
using UnityEngine;

namespace App.Model {
	public class RecoverStaminaResult : APIResponse {
		public int stamina;

		public RecoverStaminaResult() {
		}

		override protected string GetCacheKey() {
			return null;
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			return APIResponse.Create<RecoverStaminaResult>(www);
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<RecoverStaminaResult>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			throw new System.NotImplementedException();
		}
	}
}
