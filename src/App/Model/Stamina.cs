/*
 * Tracks a stamina count and the Unix time of its next recovery, with a cap of 5 and an 8-minute
 * interval. RecoverOne grants one local point when below the cap, sets the next recovery 8 minutes
 * ahead, then writes the result into the cached User and into Session. The time getters turn the
 * timestamp into a remaining TimeSpan and an mm:ss string, which ToString uses below the cap.
 */
using UnityEngine;
using System;

namespace App.Model {
	public class Stamina : AppModel
	{
		public const int MaxValue = 5;
		public const int RecoveryMinutes = 8;

		public int stamina;
		public long next_stamina_recovery_time;
		/// <summary>
		/// Set once RecoverOne has granted its local point; while true, further RecoverOne calls do
		/// nothing.
		/// </summary>
		public bool minashi;

		public Stamina() {}

		public Stamina(int stamina_, long nextStaminaRecoveryTime) {
			stamina = stamina_ ;
			next_stamina_recovery_time = nextStaminaRecoveryTime;
		}

		/// <summary>
		/// Skips the whole update when already at or above MaxValue or when a point was already
		/// granted. The User cache is only updated if one exists, while Session is always updated.
		/// </summary>
		public void RecoverOne() {
			if (!minashi && (stamina < MaxValue)) {
				Debug.Log("recover stamina tempolary");
				stamina++;
				// Sets the next recovery time to eight minutes from now, as Unix time.
				next_stamina_recovery_time = (uint)SALib.DateTimeUtil.ToUnixTime(DateTime.Now.AddMinutes(RecoveryMinutes));
				minashi = true;
				var userCache = APIResponse.CreateFromCache<User>();
				if (userCache != null) {
					userCache.UpdateStamina(this);
					userCache.SaveCache();
				}
				// Session receives a separate Stamina object holding the same values, with minashi
				// carried over.
				Session.Stamina = new Stamina(stamina, next_stamina_recovery_time){ minashi = true };
			}
		}

		public bool IsFull { 
			get { return stamina >= MaxValue; }
		}

		public bool IsEmpty { 
			get { return stamina == 0; }
		} 

		public DateTime NextStaminaRecoveryTime {
			get {
				// Zero means no recovery is scheduled, and it maps to DateTime.MinValue rather
				// than the Unix epoch.
				if (next_stamina_recovery_time == 0) {
					return DateTime.MinValue;
				} 
				return SALib.DateTimeUtil.FromUnixTime(next_stamina_recovery_time);
			}
		}

		public TimeSpan StaminaRecoveryRemainTime {
			get {
				if (next_stamina_recovery_time == 0) return TimeSpan.Zero;
				var remain = this.NextStaminaRecoveryTime - DateTime.UtcNow;
				// Clamped at zero, so a time already passed reads as no wait.
				return remain > TimeSpan.Zero ? remain : TimeSpan.Zero;
			}
		}

		public string StaminaRecoveryRemainTimeByString 
		{
			get { 
				var remainTime = this.StaminaRecoveryRemainTime;
				// Minutes are counted in total, so 65m 10s shows as "65:10", and 7m 30.8s shows as
				// "07:30" because seconds is the whole-second part.
				return string.Format("{0:00}:{1:00}", Mathf.FloorToInt((float)remainTime.TotalMinutes), Mathf.FloorToInt(remainTime.Seconds));
			}
		}

		/// <summary>
		/// At exactly 5 this returns "000". Above the cap it returns the surplus, so 7 gives "002".
		/// Below the cap it returns the mm:ss countdown.
		/// </summary>
		public string ToString()
		{
			if (stamina == Stamina.MaxValue) {
				return "000";
			} else if (stamina > Stamina.MaxValue) {
				return (stamina - Stamina.MaxValue).ToString("000");
			} else {
				return this.StaminaRecoveryRemainTimeByString;
			}
		}
	}
}
