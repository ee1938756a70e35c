/*
 * A plain brand record with its numeric ID and name, used as the item type of BrandList.
 */
namespace App.Model
{
	public class Brand : AppModel
	{
		public int brand_id;
		public string brand_name;
	}
}
