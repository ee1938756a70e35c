/*
 * Carries the played soft, its image, character and game, with the score and clear flag, into the
 * result scene through SceneDataTransfer.
 */
using UnityEngine;
using App.Model;

namespace App
{
    namespace Data
    {
        // リザルト画面へ持って行く値
        public class GameResultDataTransfer : SceneDataTransfer<GameResultDataTransfer>
        {
            public PCSoft selectedSoft;             // 選択されたソフト
            public Texture2D softTexture;           // ソフトイメージ
            public Character selectedCharacter;     // 選択されたキャラクター
            public Game playGame;
            public int score;                       // ゲームのスコア
            public bool clear_flag;                 // ゲームのクリアフラグ
        }
    }
}
