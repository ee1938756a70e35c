/*
 * Singleton client for the game server. Each method builds one URL and hands it to the inherited
 * Send, together with the response type to parse, the caller's callback, a cache flag and whether
 * to show loading. The URL is always built the same way: GenerateUrl on a path template,
 * string.Format to insert arguments, then AppendSessionId and, for some endpoints, AppendMarketId
 * and AppendAppVersion. Callers cast the APIResponse they get back to that same type, as the
 * controllers do.
 */
using UnityEngine;
using SALib;
using SALib.Array;
using App.Model;

namespace App
{
    namespace Data
    {
        public class NorridorApi : GameAPI
        {
            /// <summary>
            /// Routes the base class's loading display to the app's Loading widget; callers close
            /// it with Loading.Close.
            /// </summary>
            protected override void ShowLoading()
            {
                App.Widget.Loading.Show();
            }

            public static NorridorApi Instance
            {
                get
                {
                    // Every access goes through SingletonHelper rather than a cached field.
                    return SingletonHelper<NorridorApi>.GetInstance(false, false);
                }
            }

            // ユーザー登録
            public void Register(Callback callback, string deviceToken, string nickName, bool showLoading = true)
            {
                // Uses the same user/login path as Login but adds the nickname parameter, and no
                // sid is appended.
                string url = GenerateUrl("user/login?device_token={0}&nickname={1}");
                // Both values are escaped, so characters such as & or = in a nickname cannot break
                // the query.
                url = string.Format(url, WWW.EscapeURL(deviceToken), WWW.EscapeURL(nickName));
                url = AppendMarketId(url);
                // fromCache is fixed to false, as in every method here that has no fromCache
                // parameter.
                Send<LoginResult>(url, callback, false, showLoading : showLoading);
            }

            // ログイン
            public void Login(Callback callback, string deviceToken, bool showLoading = true)
            {
                string url = GenerateUrl("user/login?device_token={0}");
                url = string.Format(url, WWW.EscapeURL(deviceToken));
                // A stored session id is sent along with the device token; without one, only the
                // token and market id go out.
                url = AppendSessionId(url);
                url = AppendMarketId(url);
                Send<LoginResult>(url, callback, false, showLoading : showLoading);
            }

            // 再発行
            public void Restore(Callback callback, string nickname, string password, bool showLoading = true)
            {
                // Sends the nickname and password, both escaped, and no sid, so it works before
                // any session exists.
                string url = GenerateUrl("user/reissue?nickname={0}&password={1}");
                url = string.Format(url, WWW.EscapeURL(nickname), WWW.EscapeURL(password));
                url = AppendMarketId(url);
                Send<RestoreResult>(url, callback, false, showLoading : showLoading);
            }

            // ユーザー情報取得
            public void GetUser(Callback callback, bool fromCache = false, bool showLoading = true)
            {
                string url = GenerateUrl("user/show");
                url = AppendSessionId(url);
                // fromCache defaults to false, so the server is asked unless the caller requests
                // the cache.
                Send<User>(url, callback, fromCache, showLoading : showLoading);
            }

            // アプリンアップデート確認
            public void GetAppUpdateInfo(Callback callback, bool showLoading = true)
            {
                string url = GenerateUrl("user/update");
                url = AppendSessionId(url);
                // Parameters are appended in the order sid, market_id, version.
                url = AppendMarketId(url);
                url = AppendAppVersion(url);
                Send<AppUpdateInfo>(url, callback, false, showLoading : showLoading);
            }

            // スタミナ回復
            public void RecoverStamina(Callback callback, bool showLoading = true)
            {
                string url = GenerateUrl("user/recover");
                url = AppendSessionId(url);
                Send<RecoverStaminaResult>(url, callback, false, showLoading : showLoading);
            }

            // ゲーム開始
            public void PlayGame(Callback callback, int gameId, int starFruits, bool showLoading = true)
            {
                string url = GenerateUrl("game/start?game_id={0}&star_fruits={1}");
                // Numbers are formatted directly and need no escaping.
                url = string.Format(url, gameId, starFruits);
                url = AppendSessionId(url);
                Send<PlayGameResult>(url, callback, false, showLoading : showLoading);
            }

            // ゲームコンティニュー
            public void ContinueGame(Callback callback, int gameId, string token, bool showLoading = true)
            {
                string url = GenerateUrl("game/continue?game_id={0}&token={1}");
                url = string.Format(url, gameId, token);
                url = AppendSessionId(url);
                Send<ContinueGameResult>(url, callback, false, showLoading : showLoading);
            }

            // ゲーム終了
            public void FinishGame(Callback callback, int gameId, int score, string token, bool cleared, bool showLoading = true)
            {
                // Maps the bool to 1 or 0: cleared true sends clear_flag=1.
                int clear_flag = cleared ? 1 : 0;
                string url = GenerateUrl("game/result?game_id={0}&score={1}&token={2}&clear_flag={3}");
                // Only the token is escaped; game id, score and flag are numbers.
                url = string.Format(url, gameId, score, WWW.EscapeURL(token), clear_flag);
                url = AppendSessionId(url);
                Send<FinishGameResult>(url, callback, false, showLoading : showLoading);
            }

            // お気に入り登録
            public void SetFavorite(Callback callback, int gameId, bool showLoading = true)
            {
                string url = GenerateUrl("game/favorite?game_id={0}");
                url = string.Format(url, gameId);
                url = AppendSessionId(url);
                Send<SetFavoriteResult>(url, callback, false, showLoading : showLoading);
            }

            // ご褒美一覧取得
            public void GetShopItemList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("shop_item/list");
                url = AppendSessionId(url);
                url = AppendMarketId(url);
                Send<ShopItemList>(url, callback, fromCache, showLoading : showLoading);
            }

            // ご褒美アイテム購入
            public void BuyShopItem(Callback callback, int shopItemId, string receipt, string signature, bool showLoading = true)
            {
                string url = GenerateUrl("shop_item/buy?shop_item_id={0}&receipt={1}&signature={2}");
                // The receipt and signature are escaped before insertion.
                url = string.Format(url, shopItemId, WWW.EscapeURL(receipt), WWW.EscapeURL(signature));
                url = AppendSessionId(url);
                // Purchases carry both sid and market_id.
                url = AppendMarketId(url);
                Send<BuyShopItemResult>(url, callback, false, showLoading : showLoading);
            }

            public void BuyFreeShopItem(Callback callback, int shopItemId, bool showLoading = true)
            {
                // Free items go through the same buy endpoint with an empty receipt and signature,
                // so the query has receipt= and signature= with no values.
                BuyShopItem(callback, shopItemId, string.Empty, string.Empty, showLoading);
            }

            // メッセージ一覧
            public void GetMessageList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("message/list");
                url = AppendSessionId(url);
                // List methods like this give fromCache no default, so each caller must state it.
                Send<MessageList>(url, callback, fromCache, showLoading : showLoading);
            }

            // メッセージ詳細
            public void GetMessageDetail(Callback callback, int messageId, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("message/show?message_id={0}");
                url = string.Format(url, messageId);
                url = AppendSessionId(url);
                Send<MessageDetail>(url, callback, fromCache, showLoading : showLoading);
            }

            // ブランド一覧
            public void GetBrandList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("brand/list");
                url = AppendSessionId(url);
                Send<BrandList>(url, callback, fromCache, showLoading : showLoading);
            }

            // ジャンル一覧
            public void GetGenreList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("genre/list");
                url = AppendSessionId(url);
                Send<GenreList>(url, callback, fromCache, showLoading : showLoading);
            }

            // PCソフト一覧
            public void GetPCSoftList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("pc_soft/list");
                url = AppendSessionId(url);
                Send<PCSoftList>(url, callback, fromCache, showLoading : showLoading);
            }

            // キャラクター一覧
            public void GetCharacterList(Callback callback, int pcSoftId, bool fromCache = false, bool showLoading = true)
            {
                string url = GenerateUrl("character/list?pc_soft_id={0}");
                url = string.Format(url, pcSoftId);
                url = AppendSessionId(url);
                // The soft id is also passed to Send as an int array, which the lists without a
                // soft id do not pass.
                Send<CharacterList>(url, callback, fromCache, new int[]{pcSoftId}, showLoading : showLoading);
            }

            // ステージ一覧
            public void GetGameStageList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("stage/list");
                url = AppendSessionId(url);
                Send<GameStageList>(url, callback, fromCache, showLoading : showLoading);
            }

            // ミニゲーム・アイテム一覧
            public void GetGameList(Callback callback, int pcSoftId,  bool fromCache = false, bool showLoading = true)
            {
                string url = GenerateUrl("game/list?pc_soft_id={0}");
                url = string.Format(url, pcSoftId);
                url = AppendSessionId(url);
                // Follows the same pattern as GetCharacterList: the soft id goes both into the
                // query and to Send.
                Send<GameList>(url, callback, fromCache, new int[]{pcSoftId}, showLoading : showLoading);
            }

            // おすすめ一覧一覧
            public void GetRecommendList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("recommend/list");
                url = AppendSessionId(url);
                Send<RecommendList>(url, callback, fromCache, showLoading : showLoading);
            }

            // プレイ履歴一覧
            public void GetPlayHistoryList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("history/list");
                url = AppendSessionId(url);
                Send<PlayHistoryList>(url, callback, fromCache, showLoading : showLoading);
            }

            // ランキング一覧
            public void GetRankingList(Callback callback, bool fromCache, bool showLoading = true)
            {
                string url = GenerateUrl("ranking/list");
                url = AppendSessionId(url);
                Send<RankingList>(url, callback, fromCache, showLoading : showLoading);
            }

            // 開始イメージ情報
            public void GetStartImageInfo(Callback callback, bool fromCache, bool showLoading = true)
            {
                // cache=1 is fixed in the path template, and sid is appended after it.
                string url = GenerateUrl("start/image?cache=1");
                url = AppendSessionId(url);
                Send<StartImageInfo>(url, callback, fromCache, showLoading : showLoading);
            }

            public static string AppendSessionId(string url)
            {
                string sessionId = Session.ID;
                // A null or empty Session.ID leaves the URL unchanged, so requests made before a
                // session exists carry no sid.
                if(((!string.IsNullOrEmpty(sessionId))))
                {
                    url = UrlUtil.AppendParam(url, "sid", sessionId);
                }
                return url;
            }

            public static string AppendMarketId(string url)
            {
                // Always appended, using BaseConfig.MarketID as text.
                return UrlUtil.AppendParam(url, "market_id", BaseConfig.MarketID.ToString());
            }

			public static string AppendAppVersion(string url)
			{
				// In this class, only GetAppUpdateInfo uses it, taking the value from
				// BaseConfig.AppVersion.
				return UrlUtil.AppendParam(url, "version", BaseConfig.AppVersion.ToString());
			}
        }
    }
}
