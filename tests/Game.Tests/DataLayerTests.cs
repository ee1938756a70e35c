using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using App;
using App.Data;
using App.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The data layer (issue 7) against the server stand-in: the API client and the image loader as the
/// program reaches them (NorridorApi.Instance, NorridorAssetBundleLoader.Instance), then the models' rules.
/// </summary>
public class DataLayerTests
{
  /// <summary>A NorridorApi that can ask for any path or https URL, to meet HTTP failures and silence.</summary>
  class Probe : NorridorApi
  {
    public void Get(string path, Callback callback)
    {
      Send<User>(path.StartsWith("https:") ? path : GenerateUrl(path), callback, false, null, false);
    }
  }

  public DataLayerTests()
  {
    World.Boot();
    // A scene holding just the services, as the game's scenes hold them.
    Scenes.Register("DataLayerTests", () =>
    {
      GameObject services = new GameObject("Services");
      services.AddComponent<NorridorApi>();
      services.AddComponent<NorridorAssetBundleLoader>();
    });
    Player.Start("DataLayerTests");
  }

  static NorridorApi Api { get { return NorridorApi.Instance; } }

  static APIResponse Call(Action<GameAPI.Callback> send)
  {
    APIResponse got = null;
    send(r => got = r);
    Assert.True(Player.WaitUntil(() => got != null, 20), "no answer");
    return got;
  }

  static T Ok<T>(Action<GameAPI.Callback> send) where T : APIResponse
  {
    APIResponse r = Call(send);
    Assert.True(r.Success, r.ErrorCode + " " + r.Message);
    return Assert.IsType<T>(r);
  }

  static LoginResult Register(string nickname)
  {
    return Ok<LoginResult>(cb => Api.Register(cb, "device-" + nickname, nickname, false));
  }

  /// <summary>The API requests GameAPI sends (it logs each URL) while the action runs.</summary>
  static List<string> Requests(Action action)
  {
    TextWriter console = Console.Out;
    StringWriter log = new StringWriter();
    Console.SetOut(log);
    try
    {
      action();
    }
    finally
    {
      Console.SetOut(console);
    }
    return log.ToString().Split('\n').Where(l => l.StartsWith("log: " + BaseConfig.ApiServer)).ToList();
  }

  /// <summary>The session as a new process reads it: the store reopened from a copy of its folder.</summary>
  static Session.SessionInternal StoredSession()
  {
    string dir = Application.persistentDataPath;
    string copy = dir + "-copy-" + Guid.NewGuid().ToString("N");
    Directory.CreateDirectory(copy);
    foreach (string file in Directory.GetFiles(dir))
    {
      File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
    }
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", copy);
    try
    {
      return XmlSerializableModel.Deserialize<Session.SessionInternal>(AppPrefs.GetSession());
    }
    finally
    {
      Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
    }
  }

  static T Parse<T>(string json) where T : APIResponse, new()
  {
    return (T)new T().CreateNew(json);
  }

  static byte[] Zip(string name, byte[] data)
  {
    MemoryStream ms = new MemoryStream();
    using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
    using (Stream s = zip.CreateEntry(name).Open())
    {
      s.Write(data, 0, data.Length);
    }
    return ms.ToArray();
  }

  [Fact]
  public void RegisterLoginAndRestoreKeepTheSession()
  {
    LoginResult registered = Register("alice");
    Assert.False(string.IsNullOrEmpty(registered.sid));
    Assert.Equal(registered.sid, Session.ID);
    Assert.Equal(registered.sid, StoredSession().id);
    Assert.NotNull(Decryptor.Instance.Key);
    Assert.NotNull(Decryptor.Instance.IV);
    Assert.Equal("", registered.decrypt_key);

    Assert.Equal(registered.sid, Ok<LoginResult>(cb => Api.Login(cb, "device-alice", false)).sid);

    User user = Ok<User>(cb => Api.GetUser(cb, false, false));
    Session.ID = "lost";
    Ok<RestoreResult>(cb => Api.Restore(cb, user.nickname, user.password, false));
    Assert.Equal(registered.sid, Session.ID);
  }

  [Fact]
  public void EveryCallAnswersItsModel()
  {
    Register("bob");
    User user = Ok<User>(cb => Api.GetUser(cb, false, false));
    Assert.Equal("bob", user.nickname);
    Assert.Equal(user.cherry, Session.Stamina.stamina);
    Assert.Equal(1, Ok<AppUpdateInfo>(cb => Api.GetAppUpdateInfo(cb, false)).version);
    Assert.Equal(user.cherry, Ok<RecoverStaminaResult>(cb => Api.RecoverStamina(cb, false)).stamina);

    PCSoftList softs = Ok<PCSoftList>(cb => Api.GetPCSoftList(cb, false, false));
    PCSoft soft = softs.items[0];
    Assert.NotEmpty(Ok<CharacterList>(cb => Api.GetCharacterList(cb, soft.pc_soft_id, false, false)).items);
    Assert.NotEmpty(Ok<GameStageList>(cb => Api.GetGameStageList(cb, false, false)).items);
    Game game = Ok<GameList>(cb => Api.GetGameList(cb, soft.pc_soft_id, false, false)).items[0];
    Assert.Equal(soft.pc_soft_id, game.pc_soft_id);
    Assert.NotNull(Ok<BrandList>(cb => Api.GetBrandList(cb, false, false)).SelectByBrand_id(soft.brand_id));
    Assert.NotEmpty(Ok<GenreList>(cb => Api.GetGenreList(cb, false, false)).SelectByGenre_id(soft.genre_ids));
    Assert.NotEmpty(Ok<RecommendList>(cb => Api.GetRecommendList(cb, false, false)).items);
    Assert.NotEmpty(Ok<RankingList>(cb => Api.GetRankingList(cb, false, false)).items);
    Assert.True(Ok<StartImageInfo>(cb => Api.GetStartImageInfo(cb, false, false)).last_changed_time > 0);

    PlayGameResult play = Ok<PlayGameResult>(cb => Api.PlayGame(cb, game.game_id, 0, false));
    Assert.Equal(user.cherry - 1, play.cherry);
    Assert.Equal(SALib.Hash.Generate(Session.ID + "+" + play.game_token), Session.GameToken);
    ContinueGameResult cont = Ok<ContinueGameResult>(cb => Api.ContinueGame(cb, game.game_id, Session.GameToken, false));
    Assert.Equal(user.miracle_fruits - 1, cont.miracle_fruits);
    Assert.Equal(SALib.Hash.Generate(Session.ID + "+" + cont.game_token), Session.GameToken);
    FinishGameResult finish = Ok<FinishGameResult>(cb => Api.FinishGame(cb, game.game_id, 1234, Session.GameToken, true, false));
    Assert.Equal(1234, finish.score);
    Assert.Equal(game.game_id, Ok<SetFavoriteResult>(cb => Api.SetFavorite(cb, game.game_id, false)).game_id);
    Game played = Ok<GameList>(cb => Api.GetGameList(cb, soft.pc_soft_id, false, false)).items[0];
    Assert.Equal(1234, played.high_score);
    Assert.Equal(AppModel.Bool.True, played.clear_flag);
    Assert.Equal(AppModel.Bool.True, played.favorite_flag);
    Assert.Equal(soft.pc_soft_id, Ok<PlayHistoryList>(cb => Api.GetPlayHistoryList(cb, false, false)).items.Single().pc_soft_id);

    ShopItemList shop = Ok<ShopItemList>(cb => Api.GetShopItemList(cb, false, false));
    ShopItem free = shop.shopItems.First(i => i.price == 0), paid = shop.shopItems.First(i => i.price > 0);
    Assert.Equal(free.shop_item_id, Ok<BuyShopItemResult>(cb => Api.BuyFreeShopItem(cb, free.shop_item_id, false)).shop_item_id);
    Assert.Equal(paid.shop_item_name, Ok<BuyShopItemResult>(cb => Api.BuyShopItem(cb, paid.shop_item_id, "receipt-bob", "signed", false)).shop_item_name);

    MessageList messages = Ok<MessageList>(cb => Api.GetMessageList(cb, false, false));
    Message first = messages.GetOpenableMessages()[0];
    Assert.Equal(first.message_title, Ok<MessageDetail>(cb => Api.GetMessageDetail(cb, first.message_id, false, false)).message_title);
    Assert.False(Ok<MessageList>(cb => Api.GetMessageList(cb, false, false)).Get(first.message_id).Openable);
  }

  [Fact]
  public void FailuresCarryTheirHandling()
  {
    Register("carol");
    string sid = Session.ID;
    Session.ID = "no-such-user";
    APIResponse unknown = Call(cb => Api.GetUser(cb, false, false));
    Session.ID = sid;
    Assert.False(unknown.Success);
    Assert.Equal(ErrorCode.InvalidUser, unknown.ErrorCode);
    Assert.Equal(ErrorHandleType.GoToRegistration, unknown.ErrorHandleType);
    Assert.Null(unknown.RetryInfo);

    Probe probe = new GameObject("Probe").AddComponent<Probe>();
    List<APIResponse> answers = new List<APIResponse>();
    probe.Get("no/such/api", answers.Add);
    Assert.True(Player.WaitUntil(() => answers.Count == 1, 20));
    Assert.Equal(ErrorCode.UrlNotFound, answers[0].ErrorCode);
    Assert.Equal(ErrorHandleType.Retryable, answers[0].ErrorHandleType);
    List<string> sent = Requests(() =>
    {
      Api.Retry(answers[0].RetryInfo);
      Assert.True(Player.WaitUntil(() => answers.Count == 2, 20));
    });
    Assert.Equal("log: " + answers[0].RetryInfo.url, sent.Single().TrimEnd());
    Assert.Equal(ErrorCode.UrlNotFound, answers[1].ErrorCode);

    // A server that takes the connection and never answers (https is not sent through HTTP_PROXY).
    TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
    silent.Start();
    try
    {
      probe.Get("https://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/v1/user/show", answers.Add);
      Assert.False(Player.WaitUntil(() => answers.Count == 3, BaseConfig.ApiTimeout - 1));
      Assert.True(Player.WaitUntil(() => answers.Count == 3, 5));
    }
    finally
    {
      silent.Stop();
    }
    Assert.Equal(ErrorCode.ServerTimeout, answers[2].ErrorCode);
    Assert.Equal(ErrorHandleType.Retryable, answers[2].ErrorHandleType);
    Assert.NotNull(answers[2].RetryInfo);
  }

  [Fact]
  public void FromCacheAnswersWithoutARequest()
  {
    Register("dave");
    APICache.Clear();
    User before = Ok<User>(cb => Api.GetUser(cb, false, false));
    GameList games = Ok<GameList>(cb => Api.GetGameList(cb, 1, false, false));
    Ok<PlayGameResult>(cb => Api.PlayGame(cb, games.items[0].game_id, 0, false));
    User cached = null;
    GameList cachedGames = null;
    Assert.Empty(Requests(() =>
    {
      cached = Ok<User>(cb => Api.GetUser(cb, true, false));
      cachedGames = Ok<GameList>(cb => Api.GetGameList(cb, 1, true, false));
    }));
    Assert.Equal(before.cherry, cached.cherry);
    Assert.Equal(games.items.Select(g => g.game_id), cachedGames.items.Select(g => g.game_id));
    Assert.Equal(before.cherry - 1, Ok<User>(cb => Api.GetUser(cb, false, false)).cherry);
    // Another title's list was never answered, so it is asked for.
    Assert.Single(Requests(() => Ok<GameList>(cb => Api.GetGameList(cb, 2, true, false))));
  }

  [Fact]
  public void ImagesLoadShareDownloadsRetryAndCancel()
  {
    Register("erin");
    PCSoft soft = Ok<PCSoftList>(cb => Api.GetPCSoftList(cb, false, false)).items[0];
    Character character = Ok<CharacterList>(cb => Api.GetCharacterList(cb, soft.pc_soft_id, false, false)).items[0];
    Game game = Ok<GameList>(cb => Api.GetGameList(cb, soft.pc_soft_id, false, false)).items[0];
    NorridorAssetBundleLoader loader = NorridorAssetBundleLoader.Instance;
    loader.ClearCache();
    List<AssetBundleLoader.Result> results = new List<AssetBundleLoader.Result>();
    loader.LoadPCSoftImageThumb(results.Add, soft, this);
    loader.LoadPCSoftImageThumb(results.Add, soft, this);
    loader.LoadPCSoftImageOriginal(results.Add, soft, this);
    loader.LoadCharacterImageThumb(results.Add, character, this);
    loader.LoadCharacterImageOriginal(results.Add, character, this);
    loader.LoadGameImageThumb(results.Add, game, this);
    loader.LoadGameImageBackground(results.Add, game, this);
    loader.LoadGameImage(results.Add, game, this);
    loader.LoadStartImage(results.Add, 1, this);
    Assert.True(Player.WaitUntil(() => results.Count == 9, 30));
    Assert.All(results, r => Assert.Equal(ErrorCode.NoError, r.errorCode));
    Assert.All(results, r => Assert.IsType<Texture2D>(r.mainAsset));
    Assert.Same(results[0].allAssets, results[1].allAssets);

    List<AssetBundleLoader.Result> failed = new List<AssetBundleLoader.Result>();
    loader.LoadPCSoftImageThumb(failed.Add, new PCSoft { pc_soft_id = 999, last_changed_time_thumb = 1 }, this);
    Assert.True(Player.WaitUntil(() => failed.Count == 1, 20));
    Assert.Equal(ErrorCode.AssetBundleLoadError, failed[0].errorCode);
    Assert.Equal(ErrorHandleType.Retryable, failed[0].errorType);
    loader.Retry(failed[0]);
    Assert.True(Player.WaitUntil(() => failed.Count == 2, 20));

    List<AssetBundleLoader.Result> canceled = new List<AssetBundleLoader.Result>();
    loader.LoadGameImageThumb(canceled.Add, game, this);
    loader.CancelAllQueue();
    Player.Wait(1);
    Assert.Empty(canceled);
  }

  [Fact]
  public void EncryptedBundlesOpenWithTheLoginKey()
  {
    Register("frank");
    Decryptor decryptor = Decryptor.Instance;
    byte[] inner = Zip("note.txt", Encoding.UTF8.GetBytes("hello"));
    using (Aes aes = Aes.Create())
    {
      aes.Key = decryptor.Key;
      AssetBundle single = AssetBundleDecoder.DecodeEncryptedAssetBundle(aes.EncryptCbc(inner, decryptor.IV));
      Assert.Equal("hello", ((TextAsset)single.mainAsset).text);
      byte[] wrapper = Zip("inner.bytes", inner);
      AssetBundle multiple = AssetBundleDecoder.DecodeEncryptedMultipleAssetBundle(aes.EncryptCbc(wrapper, decryptor.IV));
      Assert.Equal("note", multiple.mainAsset.name);
      Assert.Equal("hello", ((TextAsset)multiple.mainAsset).text);
    }
  }

  [Fact]
  public void SessionAndPreferencesSurviveARestartUntilCleared()
  {
    string uid = Session.Uid;
    Session.DeviceToken = "device-7";
    Session.SeVolume = 0.25f;
    Session.BgmVolume = 0.5f;
    Session.ID = "sid-7";
    AppPrefs.SetGameState("state-7");
    AppPrefs.SetAdvSetting("adv-7");
    AppPrefs.SetRegisteredNotification(true);
    Session.SessionInternal stored = StoredSession();
    Assert.Equal(new object[] { "sid-7", "device-7", uid, 0.25f, 0.5f },
                 new object[] { stored.id, stored.deviceToken, stored.uid, stored.seVolume, stored.bgmVolume });
    Assert.Equal("state-7", AppPrefs.GetGameState());
    Assert.Equal("adv-7", AppPrefs.GetAdvSetting());
    Assert.Equal("1", ZDatabase.instance.ReadEncString("notification_state"));

    Session.Clear();
    Assert.False(Session.Exists);
    Assert.Equal(1f, Session.SeVolume);
    Assert.True(string.IsNullOrEmpty(AppPrefs.GetSession()));
    AppPrefs.Clear();
    Assert.True(string.IsNullOrEmpty(AppPrefs.GetGameState()));
    Assert.True(string.IsNullOrEmpty(AppPrefs.GetAdvSetting()));
  }

  [Fact]
  public void StaminaRecoversLocallySyncsAndWaitsAfterAFailedSync()
  {
    Register("gina");
    int cherry = Ok<User>(cb => Api.GetUser(cb, false, false)).cherry;
    Assert.NotNull(StaminaManager.Instance);
    long due = SALib.DateTimeUtil.ToUnixTime(DateTime.UtcNow) - 1;
    Session.Stamina = new Stamina(2, due);
    Player.Frame();
    Assert.Equal(3, Session.Stamina.stamina);
    Assert.True(Session.Stamina.minashi);
    Assert.True(Player.WaitUntil(() => !Session.Stamina.minashi, 20));
    Assert.Equal(cherry, Session.Stamina.stamina);

    string sid = Session.ID;
    Session.ID = "no-such-user";
    Session.Stamina = new Stamina(2, due);
    Assert.Single(Requests(() => Player.Wait(2)));
    Session.ID = sid;
    Assert.Equal(3, Session.Stamina.stamina);
    Assert.True(Session.Stamina.minashi);
  }

  [Fact]
  public void StaminaShowsItsRemainingTime()
  {
    long now = SALib.DateTimeUtil.ToUnixTime(DateTime.UtcNow);
    Assert.Matches("^0[01]:[0-5][0-9]$", new Stamina(2, now + 65).ToString());
    Assert.Equal("00:00", new Stamina(2, now - 5).ToString());
    Assert.Equal("000", new Stamina(Stamina.MaxValue, 0).ToString());
    Assert.Equal("002", new Stamina(7, 0).ToString());
  }

  [Fact]
  public void ListSelectionsAndOrders()
  {
    GameList games = Parse<GameList>("""
      {"error_code":0,"items":[
        {"game_id":1,"stage_id":3,"character_id":1,"high_score":50,"clear_flag":1},
        {"game_id":2,"stage_id":7,"character_id":2,"high_score":90,"clear_flag":1},
        {"game_id":3,"stage_id":9,"character_id":1,"high_score":70,"clear_flag":0}]}
      """);
    Assert.Equal(new[] { 2 }, games.SelectByStage(7).items.Select(g => g.game_id));
    Assert.Equal(new[] { 1, 3 }, games.SelectByCharacter(1).items.Select(g => g.game_id));
    Assert.Equal(new[] { 1, 2 }, games.SelectByClearFlag(AppModel.Bool.True).items.Select(g => g.game_id));
    Assert.Equal(new[] { 2, 3, 1 }, games.SortByHighScoreDescending().items.Select(g => g.game_id));
    Assert.Equal(new[] { 1, 2, 3 }, games.items.Select(g => g.game_id));
    Assert.Equal(7, games.ClearStageMaxNumber());
    Assert.Equal(0, games.SelectByClearFlag(AppModel.Bool.False).ClearStageMaxNumber());

    PCSoftList softs = Parse<PCSoftList>("""
      {"items":[
        {"pc_soft_id":1,"pc_soft_ruby":"か","genre_ids":"1,3","published_time":100},
        {"pc_soft_id":2,"pc_soft_ruby":"あ","genre_ids":"12","published_time":300},
        {"pc_soft_id":3,"pc_soft_ruby":"さ","genre_ids":"2","published_time":200}]}
      """);
    Assert.Equal(new[] { 2, 3, 1 }, softs.OrderByReleaseDate().items.Select(s => s.pc_soft_id));
    Assert.Equal(new[] { 2, 1, 3 }, softs.OrderByAtoZ().items.Select(s => s.pc_soft_id));
    Assert.Equal(new[] { 1 }, softs.SelectByGenre(new Genre { genre_id = 1 }).items.Select(s => s.pc_soft_id));
    Assert.Equal(new[] { 2 }, softs.SelectByGenre(new Genre { genre_id = 12 }).items.Select(s => s.pc_soft_id));
    RecommendList recommends = Parse<RecommendList>("""{"items":[{"rank":1,"pc_soft_id":1},{"rank":5,"pc_soft_id":3},{"rank":9,"pc_soft_id":8}]}""");
    Assert.Equal(new[] { 3, 1 }, softs.OrderByRecommendScore(recommends).items.Select(s => s.pc_soft_id));
    PlayHistoryList history = Parse<PlayHistoryList>("""{"items":[{"pc_soft_id":2,"last_played_time":10},{"pc_soft_id":1,"last_played_time":20}]}""");
    Assert.Equal(new[] { 1, 2 }, softs.OrderByPlayDate(history).items.Select(s => s.pc_soft_id));

    GenreList genres = Parse<GenreList>("""{"items":[{"genre_id":1,"genre_name":"A"},{"genre_id":3,"genre_name":"C"}]}""");
    Assert.Equal("A,C", genres.SelectByGenre_id("3,1"));
    Assert.Equal("", genres.SelectByGenre_id("2"));
    Assert.Throws<FormatException>(() => genres.SelectByGenre_id("x"));
    BrandList brands = Parse<BrandList>("""{"items":[{"brand_id":4,"brand_name":"B"}]}""");
    Assert.Equal("B", brands.SelectByBrand_id(4).brand_name);
    Assert.Null(brands.SelectByBrand_id(5));
  }

  [Fact]
  public void ShopAndMessageLookups()
  {
    ShopItemList shop = Parse<ShopItemList>("""
      {"items":[
        {"shop_item_id":1,"product_id":"cherry.1","shop_id":1,"price":0},
        {"shop_item_id":2,"product_id":"star.1","shop_id":3,"price":1.5},
        {"shop_item_id":3,"product_id":"star.2","shop_id":3,"price":2}]}
      """);
    Assert.Equal("star.1", shop.Get(2).product_id);
    Assert.Null(shop.Get(9));
    Assert.Equal(3, shop.GetByProductId("star.2").shop_item_id);
    Assert.Null(shop.GetByProductId("STAR.2"));
    Assert.Equal(new[] { 2, 3 }, shop.SelectByShop(ShopItem.ShopId.StarFruits).Select(i => i.shop_item_id));
    Assert.Empty(shop.SelectByShop(ShopItem.ShopId.MiracleFruits));
    Assert.Equal(1.5f, shop.Get(2).price);
    Assert.False(shop.Empty);
    Assert.True(new ShopItemList().Empty);
    Assert.Null(new ShopItemList().Get(1));

    MessageList messages = Parse<MessageList>("""
      {"items":[
        {"message_id":1,"accepted_flag":1,"published_time":"2024-04-01 10:00:00"},
        {"message_id":2,"accepted_flag":0},
        {"message_id":2,"accepted_flag":1}]}
      """);
    Assert.Equal(new[] { 2 }, messages.GetOpenableMessages().Select(m => m.message_id));
    Assert.True(messages.HasOpenableMessage);
    Assert.True(messages.Get(2).Openable);
    Assert.Equal(new DateTime(2024, 4, 1, 10, 0, 0), messages.Get(1).published_time);
    Assert.Null(messages.Get(5));
    Assert.Null(new MessageList().GetOpenableMessages());
    Assert.False(new MessageList().HasOpenableMessage);
  }
}
