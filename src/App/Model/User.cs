/*
 * Holds the player profile, cached under "c_user". cherry serves as the stamina count. The WWW
 * overload copies cherry and next_cherry_recovery_time into Session.Stamina, while the string
 * overload only parses. UpdateStamina copies values back the other way, and Stamina.RecoverOne
 * calls it on the cached user.
 */
using UnityEngine;
using System;

namespace App.Model {
	public class User : APIResponse
	{
		public string nickname;
		public string password;
		public int cherry;
		public int star_fruits;
		public int miracle_fruits;
		public long next_cherry_recovery_time;
		public long current_time;

		public User() {}

		/// <summary>
		/// Reads current_time as Unix time.
		/// </summary>
		public DateTime CurrentDate { get { return SALib.DateTimeUtil.FromUnixTime(current_time); } }

		public void UpdateStamina(Stamina newStamina) {
			this.cherry = newStamina.stamina;
			this.next_cherry_recovery_time = newStamina.next_stamina_recovery_time;
		}

		override protected string GetCacheKey() {
			return "c_user";
		}

		override protected void SetList(AppModel[] items) {
			throw new NotImplementedException();
		}

		public override APIResponse CreateNew(WWW www) {
			var user = APIResponse.Create<User>(www);
			// Session.Stamina is rebuilt from each fresh WWW response, so any earlier local
			// stamina state there is replaced.
			Session.Stamina = new Stamina(user.cherry, user.next_cherry_recovery_time);
			return user;
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.Create<User>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<User>();
		}
	}
}
