/*
 * Carries the message detail and its reward item from MessageController.OnOpenGift into the
 * message detail scene.
 */
using UnityEngine;
using App.Model;

namespace App
{
    namespace Data
    {
        // メッセージ詳細へ持って行く値
        public class MessageSelectDataTransfer : SceneDataTransfer<MessageSelectDataTransfer>
        {
            public MessageDetail selectedMessage;       // 選択されたメッセージ
            public ShopItem shopItem;   // ご褒美アイテム
        }
    }
}
