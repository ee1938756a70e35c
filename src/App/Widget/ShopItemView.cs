/*
 * Displays a shop item's name and price and, when OnBuy is called, passes the item to the purchase
 * callback given at Initialize.
 */
using App.Model;
using UnityEngine;
using System;

namespace App.Widget
{
	public class ShopItemView : MonoBehaviour
	{
		public UILabel title;
		public UILabel price;
		private Action<ShopItem> purchaseStartCallback;
		public ShopItem ShopItem { get; private set;}
		
		public void Initialize(ShopItem item, Action<ShopItem> purchaseStartCallback_)
		{
			purchaseStartCallback = purchaseStartCallback_;
			this.ShopItem = item;
			this.title.text = item.shop_item_name;
			var priceString = item.price.ToString();

			// The price text is a single backslash followed by the price, so a price of 120 shows
			// as \120.
			var yenMark = "\\";


			price.text = yenMark + priceString;

		}
		
		public void OnBuy()
		{
			purchaseStartCallback(ShopItem);
		}
	}
}
