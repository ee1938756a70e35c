/*
 * Carries the chosen soft, its image, character and game, plus the star fruits to spend and the
 * miracle fruits held, into the game scene through SceneDataTransfer.
 */
using UnityEngine;
using App.Model;

namespace App
{
    namespace Data
    {
        // ゲーム画面へ持って行く値
        public class GameDataTransfer : SceneDataTransfer<GameDataTransfer>
        {
            public PCSoft selectedSoft;             // 選択されたソフト
            public Texture2D softTexture;  // ソフトイメージ
            public Character selectedCharacter; // 選択されたキャラクター
            public Game playGame;
            public int starFruits;          // 使用する星の実の数
            public int miracleFruits;   // 持っている奇跡の実
        }
    }
}
