// Stand-in for the game's API server: seed data types and the in-memory state of each user.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer;

/// <summary>Error codes answered in "error_code"; values copied from src/App/ErrorCode.cs (App.ErrorCode).</summary>
public static class ErrorCodes
{
    public const int NoError = 0;
    public const int InvalidRequest = 20003;
    public const int InvalidUser = 20004;
    public const int InAppPurchaseFailed = 50000;
    public const int AlreadyBought = 50003;
}

/// <summary>Shop ids copied from src/App/Model/ShopItemList.cs (ShopItem.ShopId).</summary>
public static class ShopIds
{
    public const int Cherry = 1, MiracleFruits = 2, StarFruits = 3;
}

public class ApiError(int code, string message) : Exception(message)
{
    public int Code { get; } = code;
}

public static class Json
{
    /// <summary>snake_case names (the client's model fields), Japanese kept readable, comments allowed in the seed.</summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        ReadCommentHandling = JsonCommentHandling.Skip,
    };
}

public class Seed
{
    public AppInfo App { get; set; } = new();
    public NewUserInfo NewUser { get; set; } = new();
    public float StarFruitsBonusCoefficient { get; set; }
    public ContinueInfo Continue { get; set; } = new();
    public long StartImageTime { get; set; }
    public List<Brand> Brands { get; set; } = [];
    public List<Genre> Genres { get; set; } = [];
    public List<PcSoft> PcSofts { get; set; } = [];
    public List<Character> Characters { get; set; } = [];
    public List<Stage> Stages { get; set; } = [];
    public List<ShopItem> ShopItems { get; set; } = [];
    public List<Message> Messages { get; set; } = [];
    public List<RankEntry> Recommends { get; set; } = [];
    public Dictionary<string, Page> Pages { get; set; } = [];
}

public class AppInfo { public int Version { get; set; } public string UrlScheme { get; set; } = ""; public string UrlStore { get; set; } = ""; }
public class NewUserInfo { public int Cherry { get; set; } public int StarFruits { get; set; } public int MiracleFruits { get; set; } }
public class ContinueInfo { public int MoveLimitPlus { get; set; } public int TimeLimitPlus { get; set; } }
public class Brand { public int BrandId { get; set; } public string BrandName { get; set; } = ""; }
public class Genre { public int GenreId { get; set; } public string GenreName { get; set; } = ""; }
public class RankEntry { public int Rank { get; set; } public int PcSoftId { get; set; } }
public class Page { public string Title { get; set; } = ""; public string Body { get; set; } = ""; }

public class PcSoft
{
    public int PcSoftId { get; set; }
    public string PcSoftName { get; set; } = "";
    public string PcSoftRuby { get; set; } = "";
    public int BrandId { get; set; }
    public string GenreIds { get; set; } = "";
    public string Description { get; set; } = "";
    public long PublishedTime { get; set; }
    /// <summary>Plays finished (game/result) since the server started; ranking/list ranks by it.</summary>
    public int PlayCount { get; set; }
    public long LastChangedTimeThumb { get; set; }
    public long LastChangedTimeOriginal { get; set; }
}

public class Character
{
    public int CharacterId { get; set; }
    public int PcSoftId { get; set; }
    public string CharacterName { get; set; } = "";
    public string Description { get; set; } = "";
    public long LastChangedTimeThumb { get; set; }
    public long LastChangedTimeOriginal { get; set; }
}

public class Stage
{
    public int StageId { get; set; }
    public int MoveLimit { get; set; }
    public int TimeLimit { get; set; }
    public int EraseBlock { get; set; }
    public int SpecialBlockFlag { get; set; }
    public long LastChangedTimeThumb { get; set; }
}

public class ShopItem
{
    public int ShopItemId { get; set; }
    public string ShopItemName { get; set; } = "";
    public string? ProductId { get; set; }
    public int ShopId { get; set; }
    public float Price { get; set; }
    /// <summary>How many cherries or fruits the item gives (server side only).</summary>
    public int Number { get; set; }
}

public class Message
{
    public int MessageId { get; set; }
    public string MessageTitle { get; set; } = "";
    public string MessageBody { get; set; } = "";
    /// <summary>"yyyy-MM-dd HH:mm:ss", which LitJson reads into a DateTime.</summary>
    public string PublishedTime { get; set; } = "";
    public int ShopItemId { get; set; }
}

public class GameRecord
{
    public int HighScore;
    public bool Cleared, Favorite;
}

public class UserState
{
    public string Sid = "", Nickname = "", Password = "", DeviceToken = "";
    public int Cherry, StarFruits, MiracleFruits;
    /// <summary>Unix time the running cherry recovery interval began (meaningful while cherry is below the maximum).</summary>
    public long RecoveryFrom;
    public byte[] Key = RandomNumberGenerator.GetBytes(32), IV = RandomNumberGenerator.GetBytes(16);
    public Dictionary<int, GameRecord> Games = [];
    public Dictionary<int, long> History = [];
    public HashSet<int> Accepted = [];
    public Dictionary<int, string> Tokens = [];
    public HashSet<string> Receipts = [];

    public GameRecord Record(int gameId)
    {
        if (!Games.TryGetValue(gameId, out var r)) Games[gameId] = r = new GameRecord();
        return r;
    }
}

/// <summary>All server state; callers hold its lock. Game ids are character_id * 100 + stage_id.</summary>
public class Store
{
    // Copied from src/App/Model/Stamina.cs (Stamina.MaxValue, Stamina.RecoveryMinutes).
    public const int StaminaMax = 5, RecoveryMinutes = 8;
    const long Interval = RecoveryMinutes * 60;

    public readonly Seed Seed;
    public readonly Dictionary<string, UserState> Users = [];
    /// <summary>Lets a test fail the next request to /v1/PATH (an image: /v1/KIND/image) with an HTTP status.</summary>
    public readonly Dictionary<string, int> FailNext = [];

    public Store(string seedPath)
    {
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json.Options)
            ?? throw new InvalidDataException(seedPath);
    }

    public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public UserState Register(string nickname, string deviceToken)
    {
        var u = new UserState
        {
            Sid = Guid.NewGuid().ToString("N"),
            Nickname = nickname,
            Password = RandomNumberGenerator.GetString("abcdefghjkmnpqrstuvwxyz23456789", 8),
            DeviceToken = deviceToken,
            Cherry = Seed.NewUser.Cherry,
            StarFruits = Seed.NewUser.StarFruits,
            MiracleFruits = Seed.NewUser.MiracleFruits,
            RecoveryFrom = Now,
        };
        Users[u.Sid] = u;
        return u;
    }

    /// <summary>One cherry per RecoveryMinutes while below StaminaMax.</summary>
    public void Recover(UserState u)
    {
        if (u.Cherry >= StaminaMax) return;
        long n = (Now - u.RecoveryFrom) / Interval;
        if (n <= 0) return;
        u.Cherry = (int)Math.Min(StaminaMax, u.Cherry + n);
        u.RecoveryFrom += n * Interval;
    }

    public long NextRecovery(UserState u) => u.Cherry < StaminaMax ? u.RecoveryFrom + Interval : 0;

    public void TakeCherry(UserState u)
    {
        bool full = u.Cherry >= StaminaMax;
        u.Cherry--;
        if (full && u.Cherry < StaminaMax) u.RecoveryFrom = Now;
    }

    public void Grant(UserState u, ShopItem item)
    {
        switch (item.ShopId)
        {
            case ShopIds.Cherry: u.Cherry += item.Number; break;
            case ShopIds.MiracleFruits: u.MiracleFruits += item.Number; break;
            case ShopIds.StarFruits: u.StarFruits += item.Number; break;
        }
    }

    public PcSoft PcSoft(int id) => Seed.PcSofts.FirstOrDefault(p => p.PcSoftId == id) ?? throw Bad("pc_soft_id");
    public ShopItem ShopItem(int id) => Seed.ShopItems.FirstOrDefault(s => s.ShopItemId == id) ?? throw Bad("shop_item_id");
    public Message Message(int id) => Seed.Messages.FirstOrDefault(m => m.MessageId == id) ?? throw Bad("message_id");

    public (Character Character, Stage Stage) Game(int gameId)
    {
        var c = Seed.Characters.FirstOrDefault(x => x.CharacterId == gameId / 100);
        var s = Seed.Stages.FirstOrDefault(x => x.StageId == gameId % 100);
        return c != null && s != null ? (c, s) : throw Bad("game_id");
    }

    public IEnumerable<(Character, Stage)> Games(int pcSoftId) =>
        from c in Seed.Characters where c.PcSoftId == pcSoftId from s in Seed.Stages select (c, s);

    public static int GameId(Character c, Stage s) => c.CharacterId * 100 + s.StageId;

    public string NewToken(UserState u, int gameId) => u.Tokens[gameId] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    /// <summary>
    /// The client sends Session.GameToken, which is SALib.Hash.Generate(sid + "+" + token)
    /// (SHA-1, lowercase hex, stubs/SALib); the raw token is accepted too.
    /// </summary>
    public string CheckToken(UserState u, int gameId, string sent)
    {
        if (u.Tokens.TryGetValue(gameId, out var t) && (sent == t || sent == Sha1(u.Sid + "+" + t))) return t;
        throw new ApiError(ErrorCodes.InvalidRequest, "ゲームトークンが正しくありません");
    }

    /// <summary>
    /// Whether signature is the billing stand-in's signature of receipt (stubs/Plugins/InAppPurchaseManager.cs:
    /// Base64 of SHA-256 of the receipt) and the receipt, {"productId":...,"orderId":...}, is for productId.
    /// </summary>
    public static bool Signed(string receipt, string signature, string? productId)
    {
        if (signature != Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(receipt)))) return false;
        try { return (JsonNode.Parse(receipt) as JsonObject)?["productId"] is JsonValue p && p.TryGetValue(out string? id) && id == productId; }
        catch (Exception e) when (e is JsonException or ArgumentException) { return false; } // not JSON, or a key twice
    }

    static string Sha1(string s) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    public static ApiError Bad(string param) => new(ErrorCodes.InvalidRequest, "不正なリクエストです: " + param);
}
