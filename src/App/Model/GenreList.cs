/*
 * Holds genres and maps a comma-separated id string to a comma-separated name string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Model
{
	public class GenreList : APIResponse
	{
		public Genre[] items;
		public GenreList() { }
		public GenreList(Genre[] items_) { this.items = items_; }
		
		/// <summary>
		/// Names come out in the order of items, not of the input, and each genre at most once.
		/// Example: items 1 Action and 2 Puzzle with input "2,1" give "Action,Puzzle". An empty
		/// part, as in "1,,2", makes int.Parse throw.
		/// </summary>
		public string SelectByGenre_id(string genre_ids)
		{
			string[] idArray = genre_ids.Split(',');

			var genreNames = new List<string>();

			foreach (var genre in items)
			{
				foreach (var id in idArray)
				{
					if (genre.genre_id == int.Parse(id))
					{
						genreNames.Add(genre.genre_name);
						break;
					}
				}
			}
			return string.Join(",", genreNames.ToArray());
		}
		protected override string GetCacheKey()
		{
			return "c_genre_list";
		}
		protected override void SetList(AppModel[] items_) { items = (Genre[])items_; }
		public override APIResponse CreateNew(WWW www)
		{
			return CreateWithList<GenreList, Genre>(www);
		}
		public override APIResponse CreateNew(string jsonText)
		{
			return CreateWithList<GenreList, Genre>(jsonText);
		}
		/// <summary>
		/// The id argument is ignored.
		/// </summary>
		public override APIResponse CreateFromCache(string id)
		{
			return CreateFromCache<GenreList>();
		}
	}
}
