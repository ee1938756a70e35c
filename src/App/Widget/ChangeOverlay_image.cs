/*
 * Toggles the popup object on each tap: an active popup is hidden and a hidden one is shown.
 */
using UnityEngine;

namespace App.Widget
{
	public class ChangeOverlay_image : Widget
	{
		public StagePopupItemView stagePopupItemView;

		public GameObject popupObject;

		#region Common Method
		
		/// <summary>
		/// タップイベントを通知する
		/// </summary>
		private void OnClick()
		{
			bool isActive = popupObject.activeSelf;
			popupObject.SetActive(!isActive);
		}
		#endregion
	}
}
