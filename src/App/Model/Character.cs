/*
 * A character record whose two last_changed_time values serve as bundle versions when
 * NorridorAssetBundleLoader loads its thumb and original images.
 */
namespace App.Model
{
	public class Character : AppModel
	{
		public int character_id;
		public string character_name;
		public string description;
		public long last_changed_time_thumb;
		public long last_changed_time_original;
	}
}
