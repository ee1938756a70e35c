/*
 * Holds the shop's purchasable items, parsed through the generic list helpers and cached under
 * "c_shop_item_list". Lookups search the array linearly: Get and GetByProductId return the first
 * match or null. SelectByShop filters by shop category and returns null, not an empty list, when
 * no array is loaded. Empty treats a null array and a zero-length array alike.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace App.Model {
	public class ShopItemList: APIResponse
	{
		public ShopItem[] shopItems;

		public ShopItemList() {
		}

		public ShopItemList(ShopItem[] items) {
			shopItems = items;
		}

		override protected string GetCacheKey() {
			return "c_shop_item_list";
		}

		override protected void SetList(AppModel[] items) {
			shopItems = (ShopItem[])items;
		}

		public override APIResponse CreateNew(WWW www) {
			return APIResponse.CreateWithList<ShopItemList, ShopItem>(www);
		}

		public override APIResponse CreateNew(string jsonText) {
			return APIResponse.CreateWithList<ShopItemList, ShopItem>(jsonText);
		}

		public override APIResponse CreateFromCache(string id) {
			return APIResponse.CreateFromCache<ShopItemList>();
		}

		public ShopItem Get(int id) {
			if (shopItems == null) return null;
			// With duplicate ids, the earliest entry in the array wins.
			var found = shopItems.Where(n => n.shop_item_id == id);
			if (found.Count() == 0) return null;
			return found.First();
		}

		public ShopItem GetByProductId(string productId) {
			if (shopItems == null) return null;
			// Uses string equality, so the product id must match exactly, including case.
			var found = shopItems.Where(n => n.product_id == productId);
			if (found.Count() == 0) return null;
			return found.First();
		}

		public List<ShopItem> SelectByShop(ShopItem.ShopId shop) {
			// Callers must handle null here when no items are loaded; otherwise they get a
			// possibly empty list.
			if (shopItems == null) return null;
			var found = shopItems.Where(n => n.shop_id == shop);
			return found.ToList();
		}

		public bool Empty {
			get { return shopItems == null || shopItems.Length == 0; }
		}
	}

	public class ShopItem : AppModel
	{
		public enum ShopId {
			Cherry = 1,
			MiracleFruits = 2,
			StarFruits = 3
		}

		public int shop_item_id;
		public string shop_item_name;
		public string product_id;
		/// <summary>
		/// A new ShopItem starts in the Cherry shop.
		/// </summary>
		public ShopId shop_id = ShopId.Cherry;
		public float price;
	}
}
