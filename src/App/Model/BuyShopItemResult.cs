/*
 * The server answer to a shop item purchase, with the item's ID and name, built from WWW or JSON;
 * GetCacheKey returns null.
 */
namespace App.Model
{
    public class BuyShopItemResult : APIResponse
    {
        public int shop_item_id;

        public string shop_item_name;

        private int shop_item_number;

        protected override string GetCacheKey()
        {
            return null;
        }

        public override APIResponse CreateNew(UnityEngine.WWW www)
        {
            return Create<BuyShopItemResult>(www);
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return Create<BuyShopItemResult>(jsonText);
        }
    }
}
