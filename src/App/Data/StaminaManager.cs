/*
 * A persistent component that adds one stamina point locally when the recovery time reaches zero
 * and then refreshes the user from the server. It stops sending those requests while its
 * RetryTimer reports retrying or no retry left.
 */
using App.Model;
using SALib;
using System;
using UnityEngine;

namespace App.Data
{
	public class StaminaManager : MonoBehaviour
	{
		public Stamina Stamina
		{
			get
			{
				return Session.Stamina;
			}
		}

		public static StaminaManager Instance
		{
			get
			{
				return SingletonHelper<StaminaManager>.GetInstance(true, false);
			}
		}
		private void Awake() 
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		private void Update()
		{
			Stamina stamina = Session.Stamina;
			if (stamina == null)
			{
				return;
			}
			TimeSpan staminaRecoveryRemainTime = stamina.StaminaRecoveryRemainTime;
			// Continues only when minashi is set, or when stamina is not full and the remaining
			// time is exactly zero.
			if (!stamina.minashi && (stamina.IsFull || !(staminaRecoveryRemainTime == TimeSpan.Zero)))
			{
				return;
			}
			// While a GetUser call is in flight, local recovery is skipped as well.
			if (this._updatingNow)
			{
				return;
			}
			// Recovery is applied locally first, so it still happens when the retry timer blocks
			// the request below.
			stamina.RecoverOne();
			if (this.retry.Retrying || !this.retry.CanRetry)
			{
				return;
			}
			this._updatingNow = true;
			NorridorApi.Instance.GetUser(GetUserCallback, false, false);
		}

		private void GetUserCallback(APIResponse response)
		{
			if (!response.Success)
			{
				Debug.Log("Retry Start");
				this.retry.Start();
			}
			else
			{
				this.retry.Stop();
			}
			this._updatingNow = false;
		}

		private bool _updatingNow;

		private RetryTimer retry = new RetryTimer();
	}
}
