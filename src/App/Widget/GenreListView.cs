/*
 * Rebuilds the genre grid: the old children are removed, one item view per genre is created with
 * the shared handlers and message name, and the grid is repositioned.
 */
using App.Model;
using App.Data;
using SALib;

using UnityEngine;

namespace App.Widget
{
	public class GenreListView : SingletonWidget<GenreListView>
	{
		public GameObject genrePrefab;

		public GameObject[] eventHandlers;

		public UIGrid grid;

		/// <summary>
		/// Name of the method a handler defines to receive the tapped Genre.
		/// </summary>
		public string functionName = "OnSelectGenre";
		
		public void Initialize(GenreList genreList)
		{
			if (null == grid) {
				grid = GetComponentInChildren<UIGrid>();
			}
			grid.transform.RemoveChildren();

			foreach(var genre in genreList.items)
			{
				var go = (GameObject)Instantiate(genrePrefab);
				var genreView = go.GetComponent<GenreListItemView>();
				genreView.Initialize(genre, eventHandlers, functionName);
				grid.transform.AddChild(go);
			}
			grid.Reposition();
		}
	}
}
