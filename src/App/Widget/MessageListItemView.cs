/*
 * Shows one message's title, body and publish date. The icon switches to the opened sprite for
 * accepted messages. A tap sends OnOpenGift with the message to the handler object.
 */
using App.Model;

using UnityEngine;

namespace App.Widget
{
	public class MessageListItemView : Widget
	{
		public UILabel titleLabel;

		public UILabel bodyLabel;

		public UILabel dateLabel;

		public UISprite messageIcon;

		private Message message;

		private GameObject eventHandler;
		
		public void Initialize(Message message_, GameObject eventHandler_)
		{
			eventHandler = eventHandler_;
			this.message = message_;
			this.titleLabel.text = message.message_title;
			this.bodyLabel.text = message.message_body;
			// Formats the date as a four-digit year, two-digit month and two-digit day separated
			// by slashes.
			this.dateLabel.text = message.published_time.ToString("yyyy/MM/dd");
			// Only accepted messages change the icon; others keep the sprite the prefab starts
			// with.
			if (message.accepted_flag == App.Model.AppModel.Bool.True)
			{
				this.messageIcon.spriteName = "message_open";
			}
		}
		
		#region Common Method
		
		/// <summary>
		/// タップイベントを通知する
		/// </summary>
		private void OnClick()
		{
			if( null != eventHandler )
			{
				eventHandler.SendMessage("OnOpenGift", message, SendMessageOptions.DontRequireReceiver);
			}
		}
		#endregion
		
	}
}
