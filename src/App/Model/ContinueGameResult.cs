using UnityEngine;

namespace App.Model
{
    /// <summary>
    /// Result of continuing a game, holding the bonus move and time limits and a new game token.
    /// </summary>
    public class ContinueGameResult : APIResponse
    {
        public int game_id;

        public int miracle_fruits;

        public int move_limit_plus;

        public int time_limit_plus;

        public string game_token;

        protected override string GetCacheKey()
        {
            return null;
        }

        public override APIResponse CreateNew(WWW www)
        {
            ContinueGameResult result = Create<ContinueGameResult>(www);

            // Only the WWW path stores the new token in Session, and only from a successful
            // answer; the JSON path leaves Session.GameToken unchanged.
            if (result.Success)
            {
                Session.GameToken = result.game_token;
            }

            return result;
        }

        public override APIResponse CreateNew(string jsonText)
        {
            return Create<ContinueGameResult>(jsonText);
        }
    }
}
