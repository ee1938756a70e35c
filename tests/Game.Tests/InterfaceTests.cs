/*
 * Drives the interface layer through scenes that Player starts and clicks. Probe builds a fresh
 * InterfaceProbe scene: the common start-up objects, a ProbeController that records the handle
 * type of each error box, a ProbeApi, and one SoundManageSE for each trigger type. Tests press the
 * message box's OK and read Player.Screen to see what each ErrorHandleType does after OK and which
 * responses ValidateResponse accepts. Others cover how the Top shop sells free and paid items and
 * resends kept receipts at start-up, which sound each trigger message plays, and what a data
 * transfer carries into the next scene. probeLoads counts the factory runs, so a reload shows as a
 * second load.
 */
using System.Collections.Generic;
using App;
using App.Controller;
using App.Data;
using App.Data.Purchase;
using App.Model;
using App.Widget;
using UnityEngine;
using Xunit;

/// <summary>
/// The interface layer: error boxes, the shop popup and purchases, sounds and scene hand-over.
/// </summary>
public class InterfaceTests
{
  // A scene controller that lets the tests reach the validation rules and records the handle type
  // each error box is shown with.
  class ProbeController : AppController<ProbeController>
  {
    /// <summary>
    /// Each override below adds the box's type here before calling base, so the box still appears
    /// on screen and the test can also check the type.
    /// </summary>
    public readonly List<ErrorHandleType> shown = new List<ErrorHandleType>();
    public bool Check(APIResponse r) { return ValidateResponse(r); }
    public bool Check(AppModel m, APIResponse r) { return ValidateResponse(m, r); }
    public bool Check(AssetBundleLoader.Result r) { return ValidateResponse(r); }
    public bool Check(AsyncResult r) { return ValidateResponse(r); }
    public bool CheckStartup(APIResponse r) { return ValidateResponseWhileStartup(r); }
    public void Show(APIResponse r) { ShowErrorMessageBox(r); }

    protected override void ShowErrorMessageBox(string message, ErrorHandleType type) { shown.Add(type); base.ShowErrorMessageBox(message, type); }
    protected override void ShowErrorMessageBox(APIResponse r, ErrorHandleType type) { shown.Add(type); base.ShowErrorMessageBox(r, type); }
    protected override void ShowErrorMessageBox(AssetBundleLoader.Result r, ErrorHandleType type) { shown.Add(type); base.ShowErrorMessageBox(r, type); }
    protected override void ShowErrorMessageBox(AsyncResult r, ErrorHandleType type) { shown.Add(type); base.ShowErrorMessageBox(r, type); }
  }

  // Sends a request to a path the server does not have.
  class ProbeApi : GameAPI
  {
    /// <summary>
    /// GenerateUrl sends the unknown path to the configured server, which answers with a retryable
    /// failure.
    /// </summary>
    public void Get(string path, Callback callback) { Send<User>(GenerateUrl(path), callback, false, null, false); }
  }

  /// <summary>
  /// Reset to 0 in Probe just before the scene starts, so the first load makes it 1 and each reload
  /// adds one more.
  /// </summary>
  static int probeLoads;

  static ProbeController Probe()
  {
    World.Boot();
    Scenes.Register("InterfaceProbe", () =>
    {
      probeLoads++;
      Startup.AddCommon();
      GameObject go = new GameObject("Probe");
      go.AddComponent<ProbeController>();
      go.AddComponent<ProbeApi>();
      // One object per enum value, named "SE" plus the type, so the sound test can find each by
      // name.
      foreach (kSoundTriggerType type in System.Enum.GetValues(typeof(kSoundTriggerType)))
      {
        new GameObject("SE" + type).AddComponent<SoundManageSE>().soundTriggerType = type;
      }
    });
    probeLoads = 0;
    Player.Start("InterfaceProbe");
    return ProbeController.Instance;
  }

  /// <summary>
  /// Builds a refused User with the given handle type and message, an Undefined error code and no
  /// RetryInfo, so a test can show a box without any request.
  /// </summary>
  static APIResponse Failed(ErrorHandleType type, string message = "box text")
  {
    User r = new User();
    r.SetResponseResult(false, message, ErrorCode.Undefined, type, null);
    return r;
  }

  /// <summary>
  /// Polls the rendered screen text until it contains text, with 15 as the WaitUntil limit.
  /// </summary>
  static bool Shows(string text) { return Player.WaitUntil(() => Player.Screen().Contains(text), 15); }

  static void Ok()
  {
    Assert.True(Player.Click("MessageBox/OK"));
  }

  [Fact]
  public void ErrorBoxDoesWhatItsHandleTypeSays()
  {
    // Retryable: OK sends the same request again.
    ProbeController probe = Probe();
    int answers = 0;
    // The callback counts each answer and validates it, which shows the Retryable box; pressing OK
    // resends the request and the callback runs a second time.
    probe.GetComponent<ProbeApi>().Get("no/such/api", r => { answers++; probe.Check(r); });
    Assert.True(Player.WaitUntil(() => answers == 1, 15));
    Assert.Equal(ErrorHandleType.Retryable, probe.shown[0]);
    Ok();
    Assert.True(Player.WaitUntil(() => answers == 2, 15));

    // Reloads, quit and registration act after OK; Fatal and Interruption only close.
    foreach (ErrorHandleType type in new[] { ErrorHandleType.SceneReloadable, ErrorHandleType.ForceSceneReload })
    {
      probe = Probe();
      probe.Show(Failed(type));
      Assert.True(Shows("box text"));
      Assert.Equal(1, probeLoads);
      Ok();
      Assert.True(Player.WaitUntil(() => probeLoads == 2, 5));
    }
    // QuitApplication asks to quit only once OK is pressed, not when the box appears.
    Probe().Show(Failed(ErrorHandleType.QuitApplication));
    Assert.False(Player.QuitRequested);
    Ok();
    Assert.True(Player.QuitRequested);
    Probe().Show(Failed(ErrorHandleType.GoToRegistration));
    Ok();
    Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "Registration", 5));
    // Fatal and Interruption only close: the box text is gone, with no reload and no quit.
    foreach (ErrorHandleType type in new[] { ErrorHandleType.Fatal, ErrorHandleType.Interruption })
    {
      Probe().Show(Failed(type));
      Ok();
      Player.Wait(0.2f);
      Assert.DoesNotContain("box text", Player.Screen());
      Assert.Equal(1, probeLoads);
      Assert.False(Player.QuitRequested);
    }

    // At start-up an Interruption is shown as Fatal, other types as they are.
    probe = Probe();
    // Both start-up checks return false; shown records Fatal for the Interruption but Retryable
    // unchanged.
    Assert.False(probe.CheckStartup(Failed(ErrorHandleType.Interruption)));
    Assert.False(probe.CheckStartup(Failed(ErrorHandleType.Retryable)));
    Assert.Equal(new[] { ErrorHandleType.Fatal, ErrorHandleType.Retryable }, probe.shown);
  }

  [Fact]
  public void ValidateResponseRules()
  {
    ProbeController probe = Probe();
    // The text shown when the response, model or result passed in is null.
    string noData = Localization.Get("failed_to_get_data");
    User ok = new User();
    ok.SetResponseResult(true, "", ErrorCode.NoError, ErrorHandleType.NotError, null);
    var bundleFailed = new AssetBundleLoader.Result(null, null, null, null, ErrorCode.AssetBundleEmpty, ErrorHandleType.NotError, "bundle text");
    var bundleOk = new AssetBundleLoader.Result(null, new Texture2D(2, 2), null);
    // Each case gives a check, whether it passes, the box text and the recorded type. A null model
    // shows the response's own message when one was refused, otherwise the no-data text, both as
    // Fatal. A present model passes even with a refused response. A bundle failure keeps its own
    // type, NotError.
    var cases = new List<(System.Func<bool> check, bool valid, string text, ErrorHandleType type)>
    {
      (() => probe.Check((APIResponse)null), false, noData, ErrorHandleType.Fatal),
      (() => probe.Check(Failed(ErrorHandleType.Interruption)), false, "box text", ErrorHandleType.Interruption),
      (() => probe.Check(ok), true, null, 0),
      (() => probe.Check((AppModel)null, null), false, noData, ErrorHandleType.Fatal),
      (() => probe.Check((AppModel)null, ok), false, noData, ErrorHandleType.Fatal),
      (() => probe.Check((AppModel)null, Failed(ErrorHandleType.Fatal, "model text")), false, "model text", ErrorHandleType.Fatal),
      (() => probe.Check(ok, Failed(ErrorHandleType.Fatal)), true, null, 0),
      (() => probe.Check((AssetBundleLoader.Result)null), false, noData, ErrorHandleType.Fatal),
      (() => probe.Check(bundleFailed), false, "bundle text", ErrorHandleType.NotError),
      (() => probe.Check(bundleOk), true, null, 0),
      (() => probe.Check((AsyncResult)null), false, noData, ErrorHandleType.Fatal),
      (() => probe.Check(new AsyncResult(ErrorCode.InAppPurchaseCanceled, ErrorHandleType.Interruption, "async text")), false, "async text", ErrorHandleType.Interruption),
      (() => probe.Check(new AsyncResult(ok)), true, null, 0),
    };
    foreach (var c in cases)
    {
      // Cleared per case so each records only its own box; OK closes that box before the next
      // case, so Shows cannot match the previous case's text.
      probe.shown.Clear();
      Assert.Equal(c.valid, c.check());
      if (c.valid)
      {
        Assert.Empty(probe.shown);
        continue;
      }
      Assert.Equal(new[] { c.type }, probe.shown);
      Assert.True(Shows(c.text));
      Ok();
    }
  }

  [Fact]
  public void ShopListsBuysAndRetriesPurchases()
  {
    World.NewUser("shopper");
    // Billing state from earlier tests is reset so the unconsumed and receipt lists start empty.
    // The new user shows one star fruit on Top.
    InAppPurchaseManager.ResetForTests();
    Player.Start("Top");
    Assert.True(Shows("StarFruits: 001"));

    // Each fruit button opens its shop, prices after the yen mark.
    var shops = new[] { ("Cherry", "チェリー 5個", "\\120"), ("MiracleFruit", "ミラクルフルーツ 3個", "\\240"), ("StarFruit", "スターフルーツ 5個", "\\360") };
    // Each fruit button opens its shop with a priced item and a free "\0" item. The button cannot
    // be clicked again while that shop is open.
    foreach (var (kind, name, price) in shops)
    {
      Assert.True(Player.Click(kind + "ShopButton"));
      Assert.True(Shows(name));
      string screen = Player.Screen();
      Assert.Contains(price, screen);
      Assert.Contains("\\0", screen);
      Assert.False(Player.Click(kind + "ShopButton"));
      Assert.True(Player.Click(kind + "Shop/Close"));
    }

    // The free star fruit comes from the server.
    Assert.True(Player.Click("StarFruitShopButton"));
    Assert.True(Shows("スターフルーツ 5個"));
    // The free item raises the count from 1 to 2.
    Assert.True(Player.Click("StarFruitShop/Grid/ShopItem(Clone)/Buy"));
    Assert.True(Shows("StarFruits: 002"));

    // Billing answers unpaid; when a test makes it pay, the server grants and the product is consumed.
    string paid = "StarFruitShop/Grid/ShopItem(Clone)/Buy#2";
    Assert.True(Player.Click(paid));
    Assert.True(Shows(Localization.Get("cancel_purchase")));
    Ok();
    InAppPurchaseManager.PayForTests = true;
    Assert.True(Player.Click(paid));
    Assert.True(Shows("StarFruits: 007"));
    Assert.Empty(InAppPurchaseManager.Unconsumed);
    Assert.Empty(InAppPurchaseManager.Receipts);

    // A retryable server failure keeps the receipt; the purchase is sent again at the next start-up.
    World.Server.FailNext["shop_item/buy"] = 500;
    Assert.True(Player.Click(paid));
    Assert.True(Shows(Localization.Get("failed_to_get_data_retryable").Replace("\n", " / ")));
    Assert.Single(InAppPurchaseManager.Receipts);
    Ok();
    Player.Start("Top");
    Assert.True(Shows("StarFruits: 012"));
    Assert.Empty(InAppPurchaseManager.Receipts);

    // A purchase left unconsumed is sent at the next start-up.
    InAppPurchaseManager.ResetForTests();
    // The product left unconsumed is sent at start-up, taking the count from 12 to 17.
    InAppPurchaseManager.LeaveUnconsumedForTests("com.example.app.star5");
    Player.Start("Top");
    Assert.True(Shows("StarFruits: 017"));
    Assert.Empty(InAppPurchaseManager.Unconsumed);
    Assert.Empty(InAppPurchaseManager.Receipts);

    // The server takes only the billing's signed receipt for the item's own product (6: スターフルーツ 5個).
    Transaction star = InAppPurchaseManager.NewTransaction("com.example.app.star5"), cherry = InAppPurchaseManager.NewTransaction("com.example.app.cherry5");
    ErrorCode Buy(Transaction t, string signature)
    {
      APIResponse r = null;
      NorridorApi.Instance.BuyShopItem(x => r = x, 6, t.Receipt, signature, false);
      Assert.True(Player.WaitUntil(() => r != null, 15));
      return r.ErrorCode;
    }
    Assert.Equal(ErrorCode.InAppPurchaseFailed, Buy(star, "fake"));
    Assert.Equal(ErrorCode.InAppPurchaseFailed, Buy(cherry, cherry.Signature));
    Assert.Equal(ErrorCode.NoError, Buy(star, star.Signature));
    Player.Start("Top");
    Assert.True(Shows("StarFruits: 022"));
  }

  [Fact]
  public void SoundsPlayOnTheSharedPlayer()
  {
    World.NewUser("listener");
    Player.Start("Top");
    AudioSourceManage player = null;
    // The shared AudioSourceManage exists once Top starts, and its BGM source is already playing.
    Assert.True(Player.WaitUntil(() => (player = Object.FindObjectOfType<AudioSourceManage>()) != null, 5));
    Assert.True(player.bgmAudioSource.isPlaying);

    Probe();
    // Every SE source must take this volume; finally puts back 1 so later tests start from the
    // default.
    Session.SeVolume = 0.5f;
    try
    {
      // OnPress with true plays the OnPress trigger and with false the OnRelease trigger; OnClick
      // plays only OnClick.
      var sent = new (string message, object arg, kSoundTriggerType plays)[]
      {
        ("OnClick", null, kSoundTriggerType.OnClick), ("OnPress", true, kSoundTriggerType.OnPress), ("OnPress", false, kSoundTriggerType.OnRelease),
      };
      foreach (var s in sent)
      {
        foreach (kSoundTriggerType type in System.Enum.GetValues(typeof(kSoundTriggerType)))
        {
          SoundManageSE se = Player.Find("SE" + type).GetComponent<SoundManageSE>();
          AudioSource source = se.GetAudioSourceInstance().seAudioSource;
          // Stopping the source first makes isPlaying reflect only this message.
          source.Stop();
          se.SendMessage(s.message, s.arg, SendMessageOptions.DontRequireReceiver);
          Assert.Equal(type == s.plays, source.isPlaying);
          Assert.Equal(0.5f, source.volume);
        }
      }
    }
    finally
    {
      Session.SeVolume = 1f;
    }
  }

  [Fact]
  public void NextSceneShowsWhatWasTransferred()
  {
    World.Boot();
    Player.Start("Agreement");
    // TransferScene carries the selected message and shop item into MessageDetail, which shows the
    // body and the star fruit image for a StarFruits shop id.
    MessageSelectDataTransfer transfer = MessageSelectDataTransfer.Instance;
    transfer.selectedMessage = new MessageDetail { message_body = "引き継いだ本文" };
    transfer.shopItem = new ShopItem { shop_id = ShopItem.ShopId.StarFruits };
    transfer.TransferScene("MessageDetail");
    Assert.True(Player.WaitUntil(() => Application.loadedLevelName == "MessageDetail", 5));
    Assert.True(Shows("引き継いだ本文"));
    Assert.Contains("starFruit_image", Player.Screen());
  }
}
