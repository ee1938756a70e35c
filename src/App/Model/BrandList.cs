/*
 * A server list of brands, cached under c_brand_list and built through the base class list helpers
 * from a WWW answer, JSON text or the cache.
 */
using UnityEngine;

namespace App.Model
{
    public class BrandList : APIResponse
    {
        public Brand[] items;

        public BrandList()
        {
        }

        public BrandList(Brand[] items_)
        {
            this.items = items_;
        }
        /// <summary>
        /// A linear scan that returns the first brand with that ID, or null when none matches. A
        /// null items array makes the foreach throw.
        /// </summary>
        public Brand SelectByBrand_id(int brand_id)
        {
			Brand result = null;
			foreach (Brand brand in items)
			{
				if (brand.brand_id == brand_id)
				{
					result = brand;
					break;
				}
			}
			return result;
        }
        protected override string GetCacheKey()
        {
            return "c_brand_list";
        }

        protected override void SetList(AppModel[] items_)
        {
            this.items = (Brand[])items_;
        }

        public override APIResponse CreateNew(WWW www)
        {
            return CreateWithList<BrandList, Brand>(www);
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return CreateWithList<BrandList, Brand>(jsonText);
        }

        public override APIResponse CreateFromCache(string id)
        {
            // The id argument is ignored, so the whole list is read from one cache entry, unlike
            // CharacterList, which reads by id.
            return CreateFromCache<BrandList>();
        }
    }
}
