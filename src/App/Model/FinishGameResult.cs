using UnityEngine;

namespace App.Model
{
    /// <summary>
    /// Result returned at the end of a game. It is never cached.
    /// </summary>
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
            // Unlike ContinueGameResult, game_token is not copied into Session.
            FinishGameResult result = Create<FinishGameResult>(www);

            return result;
        }

        public override APIResponse CreateNew(string jsonText)
        {
            FinishGameResult result = Create<FinishGameResult>(jsonText);

            return result;
        }
    }
}
