/*
 * Carries the chosen soft, its image and character into item and stage selection through
 * SceneDataTransfer.
 */
using UnityEngine;
using App.Model;

namespace App
{
    namespace Data
    {
        // アイテム選択画面へ持って行く値
        public class ItemStageSelectDataTransfer : SceneDataTransfer<ItemStageSelectDataTransfer>
        {
            public PCSoft selectedSoft;             // 選択されたソフト
            public Texture2D softTexture;  // ソフトイメージ
            public Character selectedCharacter; // 選択されたキャラクター
        }
    }
}
