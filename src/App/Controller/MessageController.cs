/*
 * Shows the message list and opens gifts. Each viewWillAppear fetches the list and, on a valid
 * response, fills messageListView and closes loading. OnOpenGift fetches the message detail, finds
 * its reward in mainController.shopItemList, puts both into MessageSelectDataTransfer and moves to
 * the MessageDetail scene.
 */
using UnityEngine;
using App.Data;
using App.Model;
using App.Widget;
using SALib;


namespace App.Controller
{
    public class MessageController : SceneController<MessageController>
    {
        // Inspector
        public GameObject scrollVIewObj;
        public MessageListView messageListView;

        // メッセージリスト
        MessageList messageList;

        /// <summary>
        /// Must point at a MainController that has finished startup, since OnOpenGift reads its
        /// shopItemList.
        /// </summary>
        public MainController mainController;   // inspector から変数に渡す

        /// <summary>
        /// Overrides Start with an empty body, so the base Start does not run for this controller.
        /// </summary>
        public override void Start()
        {

        }

        public void viewWillAppear()
        {
            Debug.Log("***** MessageController viewWillAppear");
            NorridorApi.Instance.GetMessageList(GetMessageListCallback, false);
        }

        private void GetMessageListCallback(APIResponse resp)
        {
            if(ValidateResponseWhileStartup(resp)){
                messageList = (MessageList)resp;
                FinishStartup();
            }
        }

        private void FinishStartup()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // メッセージList View
            messageListView.Initialize(messageList);
            Loading.Close();
        }

        // プレゼントを開けた時
        public void OnOpenGift(Message message)
        {
            // An invalid detail response leaves the scene unchanged.
            NorridorApi.Instance.GetMessageDetail((response) => {
                if(ValidateResponse(response)){
                    MessageDetail detail = (MessageDetail)response;

                    // メッセージ内容の受け渡し
                    MessageSelectDataTransfer dataTransfer = MessageSelectDataTransfer.Instance;
                    dataTransfer.selectedMessage = detail;

                    // ご褒美アイテムの情報
                    ShopItemList shopItemList = mainController.shopItemList;
                    ShopItem shopItem = shopItemList.Get(detail.shop_item_id);
                    dataTransfer.shopItem = shopItem;

                    // Called only after the message and item are stored, since the next scene
                    // reads them.
                    dataTransfer.TransferScene("MessageDetail");
                }
            }, message.message_id, false);
        }

        private void ReloadMessageList()
        {
            NorridorApi.Instance.GetMessageList(GetMessageListCallback, false);
        }
    }
}
