/*
 * Carries the chosen PC soft and its image into character selection through the SceneDataTransfer
 * base.
 */
using UnityEngine;
using App.Model;

namespace App
{
    namespace Data
    {
        // キャラクター選択へ持って行く値
        public class CharacterSelectDataTransfer : SceneDataTransfer<CharacterSelectDataTransfer>
        {
            public Texture2D softTexture;           // ソフトイメージ
            public PCSoft selectedSoft;             // 選択されたソフト
        }
    }
}
