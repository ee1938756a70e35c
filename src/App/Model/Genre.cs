/*
 * Plain record pairing a numeric genre id with its name, used as the items of GenreList.
 */
namespace App.Model
{
	public class Genre : AppModel
	{
		public int genre_id;
		public string genre_name;
	}
}
