/*
 * Displays one genre name and, on tap, sends the configured message with the genre to every
 * handler object; handlers without that method are skipped.
 */
using App.Model;
using App.Data;

using UnityEngine;

namespace App.Widget
{
	public class GenreListItemView : Widget
	{
		public UILabel title;
		
		private Genre genre;

		private GameObject[] eventHandlers;

		private string functionName;


		public void Initialize(Genre genre_,GameObject[] eventHandlers_, string functionName_)
		{
			this.eventHandlers = eventHandlers_;
			this.functionName = functionName_;
			this.genre = genre_;
			// genre_ must be non-null, since its name is read right after it is stored.
			this.title.text = genre.genre_name;
		}

		#region Common Method
		
		/// <summary>
		/// タップイベントを通知する
		/// </summary>
		private void OnClick()
		{
			if( null != eventHandlers)
			{
				foreach(var eventHandler in eventHandlers)
				{
					eventHandler.SendMessage( functionName, genre, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		#endregion
	}
}
