/*
 * Rebuilds the message list: removes this object's children, then creates one item view per
 * message, each wired to the shared handler, and repositions the grid.
 */
using App.Model;
using App.Data;
using SALib;

using UnityEngine;

namespace App.Widget
{
	public class MessageListView : SingletonWidget<MessageListView>
	{
		public GameObject eventHandler;

		public UIGrid grid;

		public GameObject giftItemPrefab;

		public void Initialize(MessageList messageList)
		{
			//grid以上要素削除
			transform.RemoveChildren();
			// The removal above has already run, so a null message list leaves the view with no
			// new items.
			if(messageList.messages == null)
			{
				return;
			}
			if (null == grid) {
				grid = GetComponentInChildren<UIGrid>();
			}
			grid.transform.RemoveChildren();
			

			foreach(var message in messageList.messages)
			{
				var go = (GameObject)Instantiate(giftItemPrefab);
				var giftView = go.GetComponent<MessageListItemView>();
				giftView.Initialize(message, eventHandler);
				grid.transform.AddChild(go);
			}
			grid.Reposition();
		}
	}
}
