/*
 * Shows one message from MessageSelectDataTransfer. When the attached shop item is a cherry,
 * miracle fruit or star fruit, its sprite is shown beside the shorter body label. Any other shop
 * id clears the sprite and uses the full-width label.
 */
using UnityEngine;
using App.Data;
using App.Widget;
using App.Model;

namespace App.Controller
{
	public class MessageDetailController : SceneController<MessageDetailController>
	{
		public UILabel messageBodyLabel;
		public UILabel messageBodyLabel_full;
		public UISprite shopItem;
	
		public override void Start ()
		{
			base.Start();

			MessageDetail message = MessageSelectDataTransfer.Instance.selectedMessage;
			ShopItem.ShopId shopId = MessageSelectDataTransfer.Instance.shopItem.shop_id;

			if(message != null){
				// Stays null when the shop id has no image, which selects the full-width label
				// below.
				string imageSpriteName = null;
				if(shopId == ShopItem.ShopId.Cherry){
					imageSpriteName = "cherry_image";
				}else if(shopId == ShopItem.ShopId.MiracleFruits){
					imageSpriteName = "miracleFruit_image";
				}else if(shopId == ShopItem.ShopId.StarFruits){
					imageSpriteName = "starFruit_image";
				}
				
				if(imageSpriteName != null){
					shopItem.spriteName = imageSpriteName;
					messageBodyLabel.text = message.message_body;
					messageBodyLabel.gameObject.SetActive(true);
					messageBodyLabel_full.gameObject.SetActive(false);
				}else{
					shopItem.spriteName = string.Empty;
					messageBodyLabel_full.text = message.message_body;
					messageBodyLabel_full.gameObject.SetActive(true);
					messageBodyLabel.gameObject.SetActive(false);
				}
			}
		}
	}
}
