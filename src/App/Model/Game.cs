/*
 * A game record linking a PC soft, a character and a stage. Its three last_changed_time values act
 * as versions for the thumb, original and background image bundles.
 */
namespace App.Model
{
	public class Game : AppModel
	{
		public int game_id;
		public int pc_soft_id;
		public int character_id;
		public int stage_id;
		public int high_score;
		public AppModel.Bool favorite_flag;
		public AppModel.Bool clear_flag;
		public string image_name;
		public long last_changed_time_thumb;
		public long last_changed_time_original;
		public long last_changed_time_background;
	}
}
