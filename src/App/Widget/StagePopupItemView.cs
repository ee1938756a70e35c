/*
 * Holds a popup image and a stage list reference, with no methods.
 */
using UnityEngine;
using App.Model;
using App.Data;

namespace App.Widget
{
	public class StagePopupItemView : Widget
	{
		public UITexture image;

		public StageListView stageListView;

		private int retryCount = 0;
	}
}
