/*
 * Builds the title grid. The title list is sorted by the chosen order and optionally narrowed to
 * one genre. The grid's children are then replaced with one item view per title, a short first row
 * is padded with transparent placeholder tiles, and the grid is repositioned.
 */
using App.Model;
using App.Data;
using SALib;

using UnityEngine;
using System;

namespace App.Widget
{
	public class GameTitleListView : SingletonWidget<GameTitleListView>
	{
		public GameObject gameTitlePrefab;

		public UIGrid grid;

		public void Initialize(PCSoftList.Order order, PCSoftList softList, RecommendList recommendList, PlayHistoryList playHistoryList, Genre genre = null)
		{
			// Returning here leaves the previous grid contents in place.
			if(softList.items == null)
			{
				return;
			}

			PCSoftList pcSoftlist = null;

			switch (order) {
			case PCSoftList.Order.ReleaseDate:
				pcSoftlist = softList.OrderByReleaseDate();
				break;
			case PCSoftList.Order.RecommendScore:
				pcSoftlist = softList.OrderByRecommendScore(recommendList);
				break;
			case PCSoftList.Order.PlayDate:
				pcSoftlist = softList.OrderByPlayDate(playHistoryList);
				break;
			case PCSoftList.Order.AtoZ:
				pcSoftlist = softList.OrderByAtoZ();
				break;
			// An order without a case also returns before the grid is cleared.
			default:
				return;
			}

			if (genre != null) {
				Debug.Log ("table genre : " + genre.genre_id);
				pcSoftlist = pcSoftlist.SelectByGenre (genre);
			}

			// A grid set in the inspector is kept; otherwise the first UIGrid found in this object
			// or its children is used.
			if (null == grid) {
				grid = GetComponentInChildren<UIGrid>();
			}
			grid.transform.RemoveChildren();


			foreach(var soft in pcSoftlist.items)
			{
				var go = (GameObject)Instantiate(gameTitlePrefab);
				var gtView = go.GetComponent<GameTitleListItemView>();
				gtView.Initialize(soft);
				grid.transform.AddChild(go);
			}

			int maxPerLine = grid.maxPerLine;
			// With maxPerLine 4 and 2 titles, two null-title tiles fill the row; an empty list or
			// 4 or more titles adds none.
			if (pcSoftlist.items.Count != 0 && pcSoftlist.items.Count < maxPerLine) {
				for (int i = pcSoftlist.items.Count; i < maxPerLine; i++) {
					var go = (GameObject)Instantiate(gameTitlePrefab);
					var gtView = go.GetComponent<GameTitleListItemView>();
					gtView.Initialize(null);
					grid.transform.AddChild(go);

					UIWidget gameTitleWidget = gtView.transform.GetComponent<UIWidget>();
					Color color = gameTitleWidget.color;
					color.a = 0;
					gameTitleWidget.color = color;
				}
			}

			grid.Reposition();
		}
	}
}
