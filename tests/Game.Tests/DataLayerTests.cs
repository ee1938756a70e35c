/*
 * Drives the data layer end to end: most tests register a user through NorridorApi.Instance, run
 * each call through Ok, and check both the typed response and the Session state it leaves behind.
 * The helpers read that state from outside. Requests captures the console to count the URLs
 * GameAPI logs. StoredSession rereads the persisted session from a copied folder, as a fresh
 * process would. Parse and Zip build models and archives offline. The constructor boots World and
 * starts a scene whose object carries the API and bundle loader, so the Instance singletons exist
 * in every test. The last two tests check the list models' selection and ordering rules on parsed
 * JSON alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using App;
using App.Data;
using App.Data.Purchase;
using App.Model;
using UnityEngine;
using Xunit;
using CB = System.Action<App.Data.GameAPI.Callback>;
using Results = System.Collections.Generic.List<App.Data.AssetBundleLoader.Result>;

// The data layer's calls against the server stand-in through the services' Instance, then the models' rules.
public class DataLayerTests
{
  // A NorridorApi asking for any path or https URL: HTTP failures and silence.
  class Probe : NorridorApi
  {
    /// <summary>
    /// A path starting with "https:" is sent as given, so a test can aim at any host. Anything else
    /// goes through GenerateUrl to the configured server. The response type is always User, so a
    /// failure still reaches callback as an APIResponse carrying its error.
    /// </summary>
    public void Get(string path, Callback callback)
    {
      Send<User>(path.StartsWith("https:") ? path : GenerateUrl(path), callback);
    }
  }

  /// <summary>
  /// xUnit builds a new instance for each test, so every test boots World again. It then starts the
  /// registered scene, whose factory creates the GameObject holding NorridorApi and
  /// NorridorAssetBundleLoader; Api and the loader's Instance depend on that object.
  /// </summary>
  public DataLayerTests()
  {
    World.Boot();
    Scenes.Register("DataLayerTests", () => new GameObject("Services", typeof(NorridorApi), typeof(NorridorAssetBundleLoader)));
    Player.Start("DataLayerTests");
  }

  static NorridorApi Api => NorridorApi.Instance;

  /// <summary>
  /// Runs one call with a callback that stores the response, then lets the player run until it
  /// arrives, with 20 as the WaitUntil limit. The test fails unless Success is the opposite of
  /// fails, so fails = true demands a refused call. The cast to T throws if the response is of
  /// another type.
  /// </summary>
  static T Ok<T>(CB send, bool fails = false) where T : APIResponse
  {
    APIResponse got = null;
    send(r => got = r);
    // The && short-circuits, so got.Success is only read once got is set; got?.Message keeps a
    // timed-out wait from throwing before the assertion reports.
    Assert.True(Player.WaitUntil(() => got != null, 20) && got.Success != fails, got?.Message);
    return (T)got;
  }

  /// <summary>
  /// The device token is built from the nickname, so a later Login with "device-" plus the same
  /// nick matches this registration.
  /// </summary>
  static LoginResult Register(string nick) => Ok<LoginResult>(c => Api.Register(c, "device-" + nick, nick));

  // The URLs GameAPI requested (it logs each) while the action ran.
  static List<string> Requests(Action action)
  {
    // Console.Out is swapped for the action and restored in finally, so an assertion thrown inside
    // action does not leave the log writer installed. Only lines starting with "log: " and the API
    // server count, so other logging is ignored; one GetGameList request gives exactly one such
    // line.
    TextWriter console = Console.Out;
    StringWriter log = new StringWriter();
    Console.SetOut(log);
    try { action(); } finally { Console.SetOut(console); }
    // Splitting on '\n' can leave a trailing '\r' on each line; StartsWith still matches, and
    // callers that compare whole lines Trim first.
    return log.ToString().Split('\n').Where(l => l.StartsWith("log: " + BaseConfig.ApiServer)).ToList();
  }

  // The session as a new process reads it: the store reopened from a copy of its folder.
  static Session.SessionInternal StoredSession()
  {
    // A new Guid suffix gives each call its own copy folder, so repeated calls never mix files.
    // Directory.GetFiles lists only top-level files, so subfolders are not copied.
    // PERSISTENT_DATA_PATH points at the copy just for the read, and finally restores it so later
    // writes go to the real store.
    string dir = Application.persistentDataPath, copy = dir + "-" + Guid.NewGuid().ToString("N");
    Directory.CreateDirectory(copy);
    foreach (string file in Directory.GetFiles(dir)) File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", copy);
    try { return XmlSerializableModel.Deserialize<Session.SessionInternal>(AppPrefs.GetSession()); }
    finally { Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir); }
  }

  /// <summary>
  /// The new T() only serves as the factory; CreateNew parses the JSON into a fresh response, which
  /// is cast back to T.
  /// </summary>
  static T Parse<T>(string json) where T : APIResponse, new() => (T)new T().CreateNew(json);

  /// <summary>
  /// Builds a one-entry zip in memory. The using blocks must close the entry and the archive before
  /// ToArray, because ZipArchive writes the central directory on dispose. MemoryStream.ToArray
  /// still works after the archive has closed the stream.
  /// </summary>
  static byte[] Zip(string name, byte[] data)
  {
    MemoryStream ms = new MemoryStream();
    using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create))
    using (Stream s = zip.CreateEntry(name).Open()) s.Write(data);
    return ms.ToArray();
  }

  [Fact]
  public void RegisterLoginAndRestoreKeepTheSession()
  {
    // StoredSession reads the persisted copy, so registration must write the sid to the store at
    // once. The non-null Decryptor key is the one the encrypted-bundle test later encrypts with.
    LoginResult registered = Register("alice");
    Assert.Equal(registered.sid, StoredSession().id);
    Assert.NotNull(Decryptor.Instance.Key);
    Assert.Equal(registered.sid, Ok<LoginResult>(c => Api.Login(c, "device-alice")).sid);
    User user = Ok<User>(c => Api.GetUser(c));
    // Overwriting the id with an unknown value shows that Restore, given the nickname and password
    // from GetUser, brings back the registered sid.
    Session.ID = "lost";
    Ok<RestoreResult>(c => Api.Restore(c, user.nickname, user.password));
    Assert.Equal(registered.sid, Session.ID);
  }

  [Fact]
  public void EveryCallAnswersItsModel()
  {
    Register("bob");
    User user = Ok<User>(c => Api.GetUser(c));
    // GetUser also sets Session.Stamina, whose point count matches the user's cherry count.
    Assert.Equal(("bob", user.cherry), (user.nickname, Session.Stamina.stamina));
    Assert.Equal(1, Ok<AppUpdateInfo>(c => Api.GetAppUpdateInfo(c)).version);
    Assert.Equal(user.cherry, Ok<RecoverStaminaResult>(c => Api.RecoverStamina(c)).stamina);
    PCSoft soft = Ok<PCSoftList>(c => Api.GetPCSoftList(c, false)).items[0];
    int id = soft.pc_soft_id;
    Assert.NotEmpty(Ok<CharacterList>(c => Api.GetCharacterList(c, id)).items);
    GameStage stage1 = Ok<GameStageList>(c => Api.GetGameStageList(c, false)).items.Single(s => s.stage_id == 1);
    // Stage 1 has 8 moves, no time limit and 3 ice blocks, the same figures the puzzle's stage-1
    // goal text shows.
    Assert.Equal((8, 0, 3), (stage1.move_limit, stage1.time_limit, stage1.erase_block));
    Game game = Ok<GameList>(c => Api.GetGameList(c, id)).items[0];
    Assert.NotNull(Ok<BrandList>(c => Api.GetBrandList(c, false)).SelectByBrand_id(soft.brand_id));
    Assert.NotEmpty(Ok<GenreList>(c => Api.GetGenreList(c, false)).SelectByGenre_id(soft.genre_ids));
    Assert.NotEmpty(Ok<RecommendList>(c => Api.GetRecommendList(c, false)).items);
    Assert.NotEmpty(Ok<RankingList>(c => Api.GetRankingList(c, false)).items);
    Assert.True(Ok<StartImageInfo>(c => Api.GetStartImageInfo(c, false)).last_changed_time > 0);

    PlayGameResult play = Ok<PlayGameResult>(c => Api.PlayGame(c, game.game_id, 0));
    // PlayGame spends one cherry. Session.GameToken holds the hash of the session id, "+" and the
    // server's game_token, and that hashed value is what ContinueGame and FinishGame send.
    Assert.Equal((user.cherry - 1, SALib.Hash.Generate(Session.ID + "+" + play.game_token)), (play.cherry, Session.GameToken));
    // The first continue succeeds and spends one miracle fruit.
    Assert.Equal(user.miracle_fruits - 1, Ok<ContinueGameResult>(c => Api.ContinueGame(c, game.game_id, Session.GameToken)).miracle_fruits);
    // A refused continue (no miracle fruit left) keeps the game's token for the result.
    Ok<ContinueGameResult>(c => Api.ContinueGame(c, game.game_id, Session.GameToken), true);
    // A cleared finish with score 1234 echoes that score back.
    Assert.Equal(1234, Ok<FinishGameResult>(c => Api.FinishGame(c, game.game_id, 1234, Session.GameToken, true)).score);
    Assert.Equal(game.game_id, Ok<SetFavoriteResult>(c => Api.SetFavorite(c, game.game_id)).game_id);
    // Single requires exactly one history entry, since only this title has been played so far in
    // this test.
    Assert.Equal(id, Ok<PlayHistoryList>(c => Api.GetPlayHistoryList(c, false)).items.Single().pc_soft_id);

    // The ranking counts plays: title 4, played twice, ranks above title 2, played once (no other test plays either).
    foreach (int title in new[] { 4, 2, 4 })
    {
      // Each pass plays and finishes with score 0 and no clear, so it adds a play without a clear.
      int gameId = Ok<GameList>(c => Api.GetGameList(c, title)).items[0].game_id;
      Ok<PlayGameResult>(c => Api.PlayGame(c, gameId, 0));
      Ok<FinishGameResult>(c => Api.FinishGame(c, gameId, 0, Session.GameToken, false));
    }
    // Ordering by rank ascending puts the top place first, so a smaller index means a higher
    // place.
    List<int> ranked = Ok<RankingList>(c => Api.GetRankingList(c, false)).items.OrderBy(r => r.rank).Select(r => r.pc_soft_id).ToList();
    Assert.True(ranked.IndexOf(4) < ranked.IndexOf(2));

    ShopItem[] items = Ok<ShopItemList>(c => Api.GetShopItemList(c, false)).shopItems;
    // First throws when no item matches, so the shop list must offer at least one free and one
    // paid item.
    ShopItem free = items.First(i => i.price == 0), paid = items.First(i => i.price > 0);
    Assert.Equal(free.shop_item_id, Ok<BuyShopItemResult>(c => Api.BuyFreeShopItem(c, free.shop_item_id)).shop_item_id);
    // NewTransaction produces a receipt and signature for the paid product; BuyShopItem sends both
    // to the server to be checked.
    Transaction bought = InAppPurchaseManager.NewTransaction(paid.product_id);
    Assert.Equal(paid.shop_item_name, Ok<BuyShopItemResult>(c => Api.BuyShopItem(c, paid.shop_item_id, bought.Receipt, bought.Signature)).shop_item_name);

    // Indexing [0] requires the new user to have at least one openable message.
    Message first = Ok<MessageList>(c => Api.GetMessageList(c, false)).GetOpenableMessages()[0];
    Assert.Equal(first.message_title, Ok<MessageDetail>(c => Api.GetMessageDetail(c, first.message_id, false)).message_title);
  }

  [Fact]
  public void FailuresCarryTheirHandling()
  {
    Session.ID = "no-such-user";
    // An unknown session id is refused with InvalidUser and a GoToRegistration handling.
    APIResponse r = Ok<APIResponse>(c => Api.GetUser(c), true);
    Assert.Equal((ErrorCode.InvalidUser, ErrorHandleType.GoToRegistration), (r.ErrorCode, r.ErrorHandleType));

    // The probe's unknown path comes back as UrlNotFound and Retryable, with RetryInfo to resend
    // it.
    Probe probe = new GameObject("Probe").AddComponent<Probe>();
    var answers = new List<APIResponse>();
    probe.Get("no/such/api", answers.Add);
    Assert.True(Player.WaitUntil(() => answers.Count == 1, 20));
    Assert.Equal((ErrorCode.UrlNotFound, ErrorHandleType.Retryable), (answers[0].ErrorCode, answers[0].ErrorHandleType));
    // Retry resends from RetryInfo. Exactly one request is logged, and it is RetryInfo.url, so a
    // retry repeats the same URL and sends nothing else.
    List<string> sent = Requests(() =>
    {
      Api.Retry(answers[0].RetryInfo);
      Assert.True(Player.WaitUntil(() => answers.Count == 2, 20));
    });
    Assert.Equal("log: " + answers[0].RetryInfo.url, sent.Single().Trim());

    // A server that takes the connection and never answers (https does not go through HTTP_PROXY).
    TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
    silent.Start();
    probe.Get("https://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/v1/user/show", answers.Add);
    // The two waits bracket the timeout: no answer within ApiTimeout - 1, then one within 5 more.
    // With an ApiTimeout of 10, the answer must come between 9 and 14.
    Assert.False(Player.WaitUntil(() => answers.Count == 3, BaseConfig.ApiTimeout - 1));
    Assert.True(Player.WaitUntil(() => answers.Count == 3, 5));
    silent.Stop();
    // A timed-out request is Retryable and still carries RetryInfo, so it can be resent like the
    // missing URL above.
    Assert.Equal((ErrorCode.ServerTimeout, ErrorHandleType.Retryable, true), (answers[2].ErrorCode, answers[2].ErrorHandleType, answers[2].RetryInfo != null));
  }

  [Fact]
  public void FromCacheAnswersWithoutARequest()
  {
    Register("dave");
    // Clearing the cache makes the next GetUser and GetGameList go to the network and fill it.
    APICache.Clear();
    User before = Ok<User>(c => Api.GetUser(c));
    GameList games = Ok<GameList>(c => Api.GetGameList(c, 1));
    // The play spends a cherry on the server, so a User still showing before.cherry proves the
    // answer came from the cache.
    Ok<PlayGameResult>(c => Api.PlayGame(c, games.items[0].game_id, 0));
    User cached = null;
    GameList cachedGames = null;
    // The tuple assignment runs both cached calls inside one Requests, and Assert.Empty demands
    // that neither logged a request.
    Assert.Empty(Requests(() => (cached, cachedGames) = (Ok<User>(c => Api.GetUser(c, true)), Ok<GameList>(c => Api.GetGameList(c, 1, true)))));
    Assert.Equal(before.cherry, cached.cherry);
    Assert.Equal(games.items.Count, cachedGames.items.Count);
    Assert.Equal(before.cherry - 1, Ok<User>(c => Api.GetUser(c)).cherry);
    // The cache is per argument: title 2 was never fetched, so asking for it from the cache still
    // sends exactly one request.
    Assert.Single(Requests(() => Ok<GameList>(c => Api.GetGameList(c, 2, true))));
  }

  [Fact]
  public void ImagesLoadShareDownloadsRetryAndCancel()
  {
    Register("erin");
    PCSoft soft = Ok<PCSoftList>(c => Api.GetPCSoftList(c, false)).items[0];
    Character character = Ok<CharacterList>(c => Api.GetCharacterList(c, soft.pc_soft_id)).items[0];
    Game game = Ok<GameList>(c => Api.GetGameList(c, soft.pc_soft_id)).items[0];
    NorridorAssetBundleLoader l = NorridorAssetBundleLoader.Instance;
    // Clearing first makes the thumb load below download rather than reuse an earlier test's
    // result.
    l.ClearCache();
    var got = new Results();
    l.LoadPCSoftImageThumb(got.Add, soft, this);
    // The duplicate request shares the first download: both results hold the same allAssets
    // object.
    l.LoadPCSoftImageThumb(got.Add, soft, this);
    l.LoadPCSoftImageOriginal(got.Add, soft, this);
    l.LoadCharacterImageThumb(got.Add, character, this);
    l.LoadCharacterImageOriginal(got.Add, character, this);
    l.LoadGameImageThumb(got.Add, game, this);
    l.LoadGameImageBackground(got.Add, game, this);
    l.LoadGameImage(got.Add, game, this);
    l.LoadStartImage(got.Add, 1, this);
    // Nine loads give nine results, each with a Texture2D as its main asset.
    Assert.True(Player.WaitUntil(() => got.Count == 9, 30));
    Assert.All(got, r => Assert.IsType<Texture2D>(r.mainAsset));
    Assert.Same(got[0].allAssets, got[1].allAssets);

    var failed = new Results();
    // Title 999 with a nonzero thumb time points at a bundle that does not exist, so the load
    // fails as AssetBundleLoadError, Retryable. Retry queues the same request again, and its
    // callback adds a second result.
    l.LoadPCSoftImageThumb(failed.Add, new PCSoft { pc_soft_id = 999, last_changed_time_thumb = 1 }, this);
    Assert.True(Player.WaitUntil(() => failed.Count == 1, 20));
    Assert.Equal((ErrorCode.AssetBundleLoadError, ErrorHandleType.Retryable), (failed[0].errorCode, failed[0].errorType));
    l.Retry(failed[0]);
    Assert.True(Player.WaitUntil(() => failed.Count == 2, 20));

    var canceled = new Results();
    l.LoadGameImageThumb(canceled.Add, game, this);
    // CancelAllQueue drops the queued load before it runs, so after a second its callback still
    // has not fired.
    l.CancelAllQueue();
    Player.Wait(1);
    Assert.Empty(canceled);
  }

  [Fact]
  public void EncryptedBundlesOpenWithTheLoginKey()
  {
    Register("frank");
    // inner is a zip holding note.txt with "hello". It is encrypted with AES-CBC, using the key
    // and IV that Decryptor took from login, and padded with the .NET default PKCS7.
    byte[] inner = Zip("note.txt", "hello"u8.ToArray());
    using (Aes aes = Aes.Create())
    {
      aes.Key = Decryptor.Instance.Key;
      byte[] iv = Decryptor.Instance.IV;
      AssetBundle single = AssetBundleDecoder.DecodeEncryptedAssetBundle(aes.EncryptCbc(inner, iv));
      Assert.Equal("hello", ((TextAsset)single.mainAsset).text);
      // The multiple form wraps the inner zip as an entry of an outer zip before encrypting;
      // decoding opens both layers and yields the same text.
      AssetBundle multiple = AssetBundleDecoder.DecodeEncryptedMultipleAssetBundle(aes.EncryptCbc(Zip("inner.bytes", inner), iv));
      Assert.Equal("hello", ((TextAsset)multiple.mainAsset).text);
    }
  }

  [Fact]
  public void SessionAndPreferencesSurviveARestartUntilCleared()
  {
    // Uid is read before the writes, so the stored uid must be the same value.
    string uid = Session.Uid;
    Session.DeviceToken = "device-7";
    Session.SeVolume = 0.25f;
    Session.BgmVolume = 0.5f;
    Session.ID = "sid-7";
    AppPrefs.SetGameState("state-7");
    AppPrefs.SetAdvSetting("adv-7");
    AppPrefs.SetRegisteredNotification(true);
    // StoredSession reads a copy of the store, so every setter above must already have persisted
    // its value without an explicit save.
    Session.SessionInternal s = StoredSession();
    Assert.Equal(("sid-7", "device-7", uid, 0.25f, 0.5f), (s.id, s.deviceToken, s.uid, s.seVolume, s.bgmVolume));
    Assert.Equal(("state-7", "adv-7"), (AppPrefs.GetGameState(), AppPrefs.GetAdvSetting()));
    // The notification flag is stored through ZDatabase's encrypted strings under
    // "notification_state", with true written as "1".
    Assert.Equal("1", ZDatabase.instance.ReadEncString("notification_state"));

    Session.Clear();
    // Session.Clear removes the stored session and sets SeVolume back to 1. The game state and the
    // adv setting live apart and go only with AppPrefs.Clear. Each "?? """ treats null and empty
    // alike.
    Assert.Equal((false, 1f, ""), (Session.Exists, Session.SeVolume, AppPrefs.GetSession() ?? ""));
    AppPrefs.Clear();
    Assert.Equal(("", ""), (AppPrefs.GetGameState() ?? "", AppPrefs.GetAdvSetting() ?? ""));
  }

  [Fact]
  public void StaminaRecoversSyncsWaitsAfterAFailureAndShowsItsTime()
  {
    Register("gina");
    int cherry = Ok<User>(c => Api.GetUser(c)).cherry;
    Assert.NotNull(StaminaManager.Instance);
    long now = SALib.DateTimeUtil.ToUnixTime(DateTime.UtcNow);
    // A recovery time one second in the past lets a single frame add a point locally: 2 becomes 3,
    // with minashi set until the server sync replaces it with the user's cherry count.
    Session.Stamina = new Stamina(2, now - 1);
    Player.Frame();
    Assert.Equal((3, true), (Session.Stamina.stamina, Session.Stamina.minashi));
    Assert.True(Player.WaitUntil(() => !Session.Stamina.minashi, 20));
    Assert.Equal(cherry, Session.Stamina.stamina);

    // A failed sync keeps the local point and waits on the retry timer.
    World.Server.FailNext["user/show"] = 500;
    Session.Stamina = new Stamina(2, now - 1);
    Assert.Single(Requests(() => Player.Wait(2)));
    Assert.Equal((3, true), (Session.Stamina.stamina, Session.Stamina.minashi));

    // A recovery 65 seconds ahead prints as two-digit minutes and seconds, such as 01:05.
    Assert.Matches("^0[01]:[0-5][0-9]$", new Stamina(2, now + 65).ToString());
    Assert.Equal("002", new Stamina(7, 0).ToString());
  }

  [Fact]
  public void ListSelectionsAndOrders()
  {
    // Worked values: character 1 gives games 1 and 3. Cleared games are 1 and 2, since game 3 has
    // no clear_flag. High scores 90, 70, 50 order the games 2, 3, 1. The highest cleared stage is
    // 7, while the stage-9 game alone has no clear, giving 0.
    GameList games = Parse<GameList>("""{"error_code":0,"items":[{"game_id":1,"stage_id":3,"character_id":1,"high_score":50,"clear_flag":1},{"game_id":2,"stage_id":7,"character_id":2,"high_score":90,"clear_flag":1},{"game_id":3,"stage_id":9,"character_id":1,"high_score":70}]}""");
    Func<GameList, string> g = l => string.Join(",", l.items.Select(x => x.game_id));
    Assert.Equal("1,3", g(games.SelectByCharacter(1)));
    Assert.Equal("1,2", g(games.SelectByClearFlag(AppModel.Bool.True)));
    Assert.Equal("2,3,1", g(games.SortByHighScoreDescending()));
    Assert.Equal((7, 0), (games.ClearStageMaxNumber(), games.SelectByStage(9).ClearStageMaxNumber()));

    // published_time descending (300, 200, 100) gives 2, 3, 1, and ruby a, k, s gives 2, 1, 3.
    // Genre 1 matches "1,3" but not "12", so genre_ids are compared as separate numbers rather
    // than as text.
    PCSoftList softs = Parse<PCSoftList>("""{"items":[{"pc_soft_id":1,"pc_soft_ruby":"k","genre_ids":"1,3","published_time":100},{"pc_soft_id":2,"pc_soft_ruby":"a","genre_ids":"12","published_time":300},{"pc_soft_id":3,"pc_soft_ruby":"s","genre_ids":"2","published_time":200}]}""");
    Func<PCSoftList, string> p = l => string.Join(",", l.items.Select(x => x.pc_soft_id));
    Assert.Equal("2,3,1", p(softs.OrderByReleaseDate()));
    Assert.Equal("2,1,3", p(softs.OrderByAtoZ()));
    Assert.Equal("1", p(softs.SelectByGenre(new Genre { genre_id = 1 })));
    // Recommend ranks 5 (title 3) and 1 (title 1) give 3, 1. Title 2 has no entry and is left out,
    // and entry 8 names no title.
    Assert.Equal("3,1", p(softs.OrderByRecommendScore(Parse<RecommendList>("""{"items":[{"rank":1,"pc_soft_id":1},{"rank":5,"pc_soft_id":3},{"rank":9,"pc_soft_id":8}]}"""))));
    // Last played 20 for title 1 and 10 for title 2 give 1, 2; title 3 was never played and is
    // left out.
    Assert.Equal("1,2", p(softs.OrderByPlayDate(Parse<PlayHistoryList>("""{"items":[{"pc_soft_id":2,"last_played_time":10},{"pc_soft_id":1,"last_played_time":20}]}"""))));

    GenreList genres = Parse<GenreList>("""{"items":[{"genre_id":1,"genre_name":"A"},{"genre_id":3,"genre_name":"C"}]}""");
    // Names are joined in the list's own order, so ids "3,1" still give "A,C". No match gives "",
    // and a non-numeric id throws FormatException.
    Assert.Equal(("A,C", ""), (genres.SelectByGenre_id("3,1"), genres.SelectByGenre_id("2")));
    Assert.Throws<FormatException>(() => genres.SelectByGenre_id("x"));
  }

  [Fact]
  public void ShopAndMessageLookups()
  {
    // Get finds items by shop_item_id and GetByProductId by exact, case-sensitive product id, so
    // "STAR.2" finds nothing. StarFruits selects the shop_id 3 items. Empty is true only for a
    // list without items.
    ShopItemList shop = Parse<ShopItemList>("""{"items":[{"shop_item_id":1,"product_id":"cherry.1","shop_id":1,"price":0},{"shop_item_id":2,"product_id":"star.1","shop_id":3,"price":1.5},{"shop_item_id":3,"product_id":"star.2","shop_id":3,"price":2}]}""");
    Assert.Equal((1.5f, 3), (shop.Get(2).price, shop.GetByProductId("star.2").shop_item_id));
    Assert.Equal((null, null), (shop.Get(9), shop.GetByProductId("STAR.2")));
    Assert.Equal(new[] { 2, 3 }, shop.SelectByShop(ShopItem.ShopId.StarFruits).Select(i => i.shop_item_id));
    Assert.Equal((false, true), (shop.Empty, new ShopItemList().Empty));

    // Only the entry with accepted_flag 0 is openable, so the result is the single id 2. Get(2)
    // returns that first id-2 entry.
    MessageList messages = Parse<MessageList>("""{"items":[{"message_id":1,"accepted_flag":1},{"message_id":2,"accepted_flag":0},{"message_id":2,"accepted_flag":1}]}""");
    Assert.Equal(new[] { 2 }, messages.GetOpenableMessages().Select(m => m.message_id));
    Assert.True(messages.HasOpenableMessage && messages.Get(2).Openable);
  }
}
