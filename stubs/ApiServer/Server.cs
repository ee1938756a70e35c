// Stand-in for the game's API server: in-process start and the endpoints under /v1/ (api.dev.example)
// and /static/ (web pages of app.dev.example). Clients reach it through HTTP_PROXY=http://127.0.0.1:PORT.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

public static class Server
{
    /// <summary>Starts the server on 127.0.0.1:port (0 = a free port; read it with Port(app)).</summary>
    public static WebApplication Start(int port) => Start(port, out _);

    public static WebApplication Start(int port, out int boundPort)
    {
        var app = Build(port);
        app.StartAsync().GetAwaiter().GetResult();
        boundPort = Port(app);
        return app;
    }

    public static int Port(WebApplication app) => new Uri(app.Urls.First()).Port;

    /// <summary>The state of a started server (e.g. to fail a request with Store.FailNext).</summary>
    public static Store State(WebApplication app) => app.Services.GetRequiredService<Store>();

    static WebApplication Build(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        var store = new Store(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location)!, "ApiServer.seed.json"));
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        Map(app, store);
        return app;
    }

    /// <summary>One request's query and (when asked for) its user.</summary>
    public class Call(IQueryCollection query, Store store)
    {
        public UserState User = null!;
        public bool Has(string name) => query.ContainsKey(name);
        public string Text(string name) => query[name].ToString();
        public int Int(string name) => int.TryParse(query[name], out var v) ? v : throw Store.Bad(name);

        public UserState LoadUser()
        {
            User = store.Users.GetValueOrDefault(Text("sid"))
                ?? throw new ApiError(ErrorCodes.InvalidUser, "ユーザーが見つかりません");
            store.Recover(User);
            return User;
        }
    }

    /// <summary>GET /v1/path answering the handler's fields plus "error_code" and "message".</summary>
    static void MapApi(WebApplication app, Store store, string path, bool needsUser, Func<Call, object> handle)
    {
        app.MapGet("/v1/" + path, (HttpRequest request) =>
        {
            JsonObject answer;
            lock (store)
            {
                if (store.FailNext.Remove(path, out var status)) return Results.StatusCode(status);
                try
                {
                    var call = new Call(request.Query, store);
                    if (needsUser) call.LoadUser();
                    answer = JsonSerializer.SerializeToNode(handle(call), Json.Options)!.AsObject();
                    answer["error_code"] = ErrorCodes.NoError;
                    answer["message"] = "";
                }
                catch (ApiError e)
                {
                    answer = new JsonObject { ["error_code"] = e.Code, ["message"] = e.Message };
                }
            }
            return Results.Text(answer.ToJsonString(Json.Options), "application/json; charset=utf-8");
        });
    }

    static object List<T>(IEnumerable<T> items) => new { items = items.ToList() };

    static int Flag(bool b) => b ? 1 : 0;

    static void Map(WebApplication app, Store store)
    {
        var seed = store.Seed;
        void Api(string path, Func<Call, object> handle, bool needsUser = true) =>
            MapApi(app, store, path, needsUser, handle);

        // user/login: with nickname registers a new user, without logs in the user of sid.
        Api("user/login", c =>
        {
            var u = c.Has("nickname") ? null : c.LoadUser();
            if (u == null)
            {
                var nickname = c.Text("nickname").Trim();
                if (nickname == "") throw Store.Bad("nickname");
                u = store.Register(nickname, c.Text("device_token"));
            }
            else if (c.Has("device_token")) u.DeviceToken = c.Text("device_token");
            return new { u.Sid, decrypt_key = Bundle.EncryptKey(u.Key, u.IV) };
        }, false);

        Api("user/reissue", c =>
        {
            var u = store.Users.Values.FirstOrDefault(x => x.Nickname == c.Text("nickname") && x.Password == c.Text("password"))
                ?? throw new ApiError(ErrorCodes.InvalidUser, "ニックネームまたはパスワードが違います");
            return new { u.Sid };
        }, false);

        Api("user/show", c => new
        {
            c.User.Nickname, c.User.Password, c.User.Cherry, c.User.StarFruits, c.User.MiracleFruits,
            next_cherry_recovery_time = store.NextRecovery(c.User), current_time = store.Now,
        });

        // Called before registration too, so no sid is needed.
        Api("user/update", c => new
        {
            seed.App.UrlScheme, seed.App.UrlStore, seed.App.Version,
            update_flag = Flag(c.Int("version") < seed.App.Version),
        }, false);

        // Recovery by time is applied when the user is loaded; this answers the result.
        Api("user/recover", c => new { stamina = c.User.Cherry });

        Api("game/start", c =>
        {
            var u = c.User;
            int gameId = c.Int("game_id");
            store.Game(gameId);
            bool star = c.Int("star_fruits") > 0;
            if (u.Cherry < 1) throw new ApiError(ErrorCodes.InvalidRequest, "チェリーが足りません");
            if (star && u.StarFruits < 1) throw new ApiError(ErrorCodes.InvalidRequest, "スターフルーツが足りません");
            store.TakeCherry(u);
            if (star) u.StarFruits--;
            return new
            {
                u.Cherry, next_cherry_recovery_time = (int)store.NextRecovery(u), game_token = store.NewToken(u, gameId),
                star_fruits_bonus_coefficient = star ? seed.StarFruitsBonusCoefficient : 1f,
            };
        });

        Api("game/continue", c =>
        {
            var u = c.User;
            int gameId = c.Int("game_id");
            store.CheckToken(u, gameId, c.Text("token"));
            if (u.MiracleFruits < 1) throw new ApiError(ErrorCodes.InvalidRequest, "ミラクルフルーツが足りません");
            u.MiracleFruits--;
            return new
            {
                game_id = gameId, u.MiracleFruits, seed.Continue.MoveLimitPlus, seed.Continue.TimeLimitPlus,
                game_token = store.NewToken(u, gameId),
            };
        });

        Api("game/result", c =>
        {
            var u = c.User;
            int gameId = c.Int("game_id"), score = c.Int("score");
            bool cleared = c.Int("clear_flag") == 1;
            var (character, _) = store.Game(gameId);
            var token = store.CheckToken(u, gameId, c.Text("token"));
            u.Tokens.Remove(gameId);
            var r = u.Record(gameId);
            r.HighScore = Math.Max(r.HighScore, score);
            r.Cleared |= cleared;
            u.History[character.PcSoftId] = store.Now;
            store.PcSoft(character.PcSoftId).PlayCount++;
            return new { game_id = gameId, score, u.Cherry, u.StarFruits, u.MiracleFruits, game_token = token };
        });

        Api("game/favorite", c =>
        {
            int gameId = c.Int("game_id");
            store.Game(gameId);
            c.User.Record(gameId).Favorite = true;
            return new { game_id = gameId };
        });

        Api("shop_item/list", c => List(seed.ShopItems.Select(s => new { s.ShopItemId, s.ShopItemName, s.ProductId, s.ShopId, s.Price })));

        // A free item needs no receipt; a paid one needs a receipt the billing stand-in signed for the
        // item's product, each receipt used once.
        Api("shop_item/buy", c =>
        {
            var item = store.ShopItem(c.Int("shop_item_id"));
            if (item.Price > 0)
            {
                string receipt = c.Text("receipt");
                if (!Store.Signed(receipt, c.Text("signature"), item.ProductId))
                    throw new ApiError(ErrorCodes.InAppPurchaseFailed, "購入情報が正しくありません");
                if (!c.User.Receipts.Add(receipt)) throw new ApiError(ErrorCodes.AlreadyBought, "購入済みです");
            }
            store.Grant(c.User, item);
            return new { item.ShopItemId, item.ShopItemName, shop_item_number = item.Number };
        });

        Api("message/list", c => List(seed.Messages.Select(m => new
        {
            m.MessageId, m.MessageTitle, m.MessageBody, m.PublishedTime, accepted_flag = Flag(c.User.Accepted.Contains(m.MessageId)),
        })));

        // Opening a message accepts it; its gift is given once.
        Api("message/show", c =>
        {
            var m = store.Message(c.Int("message_id"));
            if (c.User.Accepted.Add(m.MessageId)) store.Grant(c.User, store.ShopItem(m.ShopItemId));
            return new { m.MessageId, m.MessageTitle, m.MessageBody, m.ShopItemId };
        });

        Api("brand/list", c => List(seed.Brands));
        Api("genre/list", c => List(seed.Genres));
        Api("pc_soft/list", c => List(seed.PcSofts));
        Api("character/list", c => List(seed.Characters.Where(x => x.PcSoftId == store.PcSoft(c.Int("pc_soft_id")).PcSoftId)
            .Select(x => new { x.CharacterId, x.CharacterName, x.Description, x.LastChangedTimeThumb, x.LastChangedTimeOriginal })));
        Api("stage/list", c => List(seed.Stages));

        // Ten games per character, one per stage, with this user's flags and high scores.
        Api("game/list", c => List(store.Games(store.PcSoft(c.Int("pc_soft_id")).PcSoftId).Select(g =>
        {
            var (ch, st) = g;
            int id = Store.GameId(ch, st);
            var r = c.User.Games.GetValueOrDefault(id) ?? new GameRecord();
            return new
            {
                game_id = id, ch.PcSoftId, ch.CharacterId, st.StageId, high_score = r.HighScore,
                favorite_flag = Flag(r.Favorite), clear_flag = Flag(r.Cleared), image_name = "game_" + id,
                ch.LastChangedTimeThumb, ch.LastChangedTimeOriginal, last_changed_time_background = ch.LastChangedTimeOriginal,
            };
        })));

        Api("recommend/list", c => List(seed.Recommends));
        Api("history/list", c => List(c.User.History.Select(h => new { pc_soft_id = h.Key, last_played_time = h.Value })));
        // Titles by play count, most played first (rank 1); ties keep the title order.
        Api("ranking/list", c => List(seed.PcSofts.OrderByDescending(p => p.PlayCount).Select((p, i) => new RankEntry { Rank = i + 1, PcSoftId = p.PcSoftId })));
        Api("start/image", c => new { last_changed_time = seed.StartImageTime });

        // Images: the file name is the client's hash of the query, so the ids come from the query.
        app.MapGet("/v1/{kind}/image/{file}", (string kind, HttpRequest request) =>
        {
            string? name;
            lock (store)
            {
                if (store.FailNext.Remove(kind + "/image", out var status)) return Results.StatusCode(status);
                name = ImageName(store, kind, new Call(request.Query, store));
            }
            return name == null ? Results.NotFound() : Results.Bytes(Bundle.Zip(name), "application/zip");
        });

        app.MapGet("/static/{page}", (string page) => seed.Pages.TryGetValue(page, out var p)
            ? Results.Content($"<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>{p.Title}</title></head>\n<body><h1>{p.Title}</h1><p>{p.Body}</p></body></html>\n", "text/html; charset=utf-8")
            : Results.NotFound()).RequireHost("app.dev.example");
    }

    /// <summary>The bundle's asset name ("pc_soft_1_thumb", ...), or null for an unknown id or image type.</summary>
    static string? ImageName(Store store, string kind, Call c)
    {
        string type = c.Text("img_type");
        bool thumbOrOriginal = type is "thumb" or "original";
        try
        {
            switch (kind)
            {
                case "pc_soft" when thumbOrOriginal:
                    return $"pc_soft_{store.PcSoft(c.Int("pc_soft_id")).PcSoftId}_{type}";
                case "character" when thumbOrOriginal:
                    int id = c.Int("character_id");
                    return store.Seed.Characters.Any(x => x.CharacterId == id) ? $"character_{id}_{type}" : null;
                case "game" when thumbOrOriginal || type == "background":
                    int gameId = c.Int("game_id");
                    store.Game(gameId);
                    return $"game_{gameId}_{type}";
                case "start":
                    return "start_image";
            }
        }
        catch (ApiError) { }
        return null;
    }
}
