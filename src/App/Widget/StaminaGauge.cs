/*
 * Every frame it reads the current stamina from StaminaManager and writes its text form to the
 * recovery label. The gauge sprites are redrawn only when the stamina count differs from the count
 * drawn last.
 */
using Norridor;
using App.Data;
using UnityEngine;
using System;

namespace App.Widget
{
	public class StaminaGauge : SingletonWidget<StaminaGauge>
	{
		public UILabel recoveryTime;
		public UISprite[] gauges;
		/// <summary>
		/// Starting at -1 makes the first non-negative count redraw the gauge.
		/// </summary>
		private int lastStamina = -1;
		
		public void Update()
		{
			var stamina = StaminaManager.Instance.Stamina;
			if (null == stamina)
			{
				return;
			}
			UpdateStamina(stamina);
		}
		
		public void UpdateStamina(Model.Stamina stamina)
		{
			recoveryTime.text = stamina.ToString();
			if (IsStaminaChanged(stamina))
			{
				UpdateGauge(stamina);
			}
		}
		
		private bool IsStaminaChanged(Model.Stamina stamina)
		{
			return !lastStamina.Equals(stamina.stamina);
		}
		
		private void UpdateGauge(Model.Stamina stamina)
		{
			for (int i = 0; i < gauges.Length; ++i)
			{
				// With a count of 3 and five sprites, the first three show and the last two hide;
				// counts above the sprite count show all of them.
				if (i < stamina.stamina)
				{
					gauges[i].gameObject.SetActive(true);
				}
				else
				{
					gauges[i].gameObject.SetActive(false);
				}
			}
			lastStamina = stamina.stamina;
		}
	}
}
