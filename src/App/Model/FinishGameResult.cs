/*
 * The server answer when a game ends, with the score, the cherry, star_fruits and miracle_fruits
 * counts, and a game_token. Unlike ContinueGameResult, neither CreateNew overload copies
 * game_token into Session.
 */
using UnityEngine;

namespace App.Model
{
    public class FinishGameResult : APIResponse
    {
        public int game_id;

        public int score;

        public int cherry;

        public int star_fruits;

        public int miracle_fruits;

        public string game_token;

        protected override string GetCacheKey()
        {
            return null;
        }

        public override APIResponse CreateNew(UnityEngine.WWW www)
        {
            return Create<FinishGameResult>(www);
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return Create<FinishGameResult>(jsonText);
        }
    }
}
