using System;
using App.Controller;
using App.Data;
using App.Model;
using App.Widget;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes as a user meets them, through the player against the server stand-in.
/// </summary>
public class SceneTests
{
  /// <summary>
  /// Player.Click returns false when a click does not land, as the tests rely on for disabled
  /// buttons or buttons behind an open box, so asserting here turns a missed click into a failure
  /// that names the path.
  /// </summary>
  static void Click(string path) { Assert.True(Player.Click(path), "click " + path); }

  // A text that does not show fails with the screen in the message.
  static bool Shows(string text, float seconds = 15)
  {
    // Polls the screen dump for up to the given seconds. It returns true only so that calls read
    // as Assert.True(Shows(...)), and a failure already carries the whole screen.
    Assert.True(Player.WaitUntil(() => Player.Screen().Contains(text), seconds), "not shown: " + text + "\n" + Player.Screen());
    return true;
  }

  static void Scene(string name)
  {
    // Waits for the level name to change, then pauses 0.2 s so the new scene's start-up runs
    // before the next lookup.
    Assert.True(Player.WaitUntil(() => Application.loadedLevelName == name, 15), "scene " + name);
    Player.Wait(0.2f);
  }

  /// <summary>
  /// A missing path or a missing UILabel throws here, which fails the test.
  /// </summary>
  static string Text(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

  /// <summary>
  /// Player.Find returns null for anything not found, so this is the shown/hidden check the tests
  /// use.
  /// </summary>
  static bool Active(string path) { return Player.Find(path) != null; }

  // A child of the N-th list item ("Item(Clone)#N").
  static Transform Sub(string item, string child) { return Player.Find(item).transform.Find(child); }

  /// <summary>
  /// Reads the label of a child of a numbered list item, for example
  /// SubText("MessageItem(Clone)#2", "Title").
  /// </summary>
  static string SubText(string item, string child) { return Sub(item, child).GetComponent<UILabel>().text; }

  // Top in its title view, once the start-up chain has filled it.
  static void Top()
  {
    // UserName gets text only once the start-up chain has run. If another view is still open, the
    // side menu leads back to the title list. The fifth tile's thumbnail is then awaited before
    // any list assertions are made.
    Player.Start("Top");
    Assert.True(Player.WaitUntil(() => Active("UserName") && Text("UserName").Length > 0, 15));
    if (!Player.Screen().Contains("Label(title): TOP PAGE"))
    {
      Menu("TopButton");
    }
    Assert.True(Shows("Image#5: texture pc_soft_1_thumb"));
  }

  static void Menu(string entry)
  {
    // Opens the side menu and picks an entry, then pauses 0.3 s so the view switch settles before
    // reading titles or labels.
    Click("MenuButton");
    Click(entry);
    Player.Wait(0.3f);
  }

  [Fact]
  public void NewsBehindTheIntegrityCheck()
  {
    World.Boot();
    Session.Clear();
    // Lets the integrity check pass for this test only. The finally block resets it, because
    // StartTests expects the check to fail on the shared booted world.
    Application.genuine = true;
    try
    {
      Player.Start("News");
      Assert.True(Shows("WebView: web page お知らせ"));
      Assert.False(string.IsNullOrEmpty(Session.DeviceToken));
      // While a message box is open, the web view is hidden. It shows again after OK.
      MessageBox.ShowOk("hello", null);
      Player.Wait(0.2f);
      Assert.DoesNotContain("web page", Player.Screen());
      Click("OK");
      Assert.True(Shows("WebView: web page お知らせ"));
      // With Session cleared, Start leads to Introduction. After World.NewUser it leads to Top
      // instead.
      Click("StartButton");
      Scene("Introduction");

      World.NewUser("news");
      Player.Start("News");
      Assert.True(Shows("web page お知らせ"));
      Click("StartButton");
      Scene("Top");

      // A server version above the app's gives the update notice in place of the news page.
      // Newlines in localized text appear as " / " in the screen dump.
      World.Server.Seed.App.Version = 2;
      Player.Start("News");
      Assert.True(Shows(Localization.Get("update_notice").Replace("\n", " / ")));
      Player.Wait(0.5f);
      Assert.DoesNotContain("web page", Player.Screen());
      // OK opens the seed's UrlScheme and asks the app to quit.
      Click("OK");
      Assert.Contains(World.Server.Seed.App.UrlScheme, Player.OpenedUrls);
      Assert.True(Player.QuitRequested);
    }
    finally
    {
      Application.genuine = false;
      World.Server.Seed.App.Version = 1;
    }
  }

  [Fact]
  public void IntroductionDotsFollowThePageAndStartGoesToAgreement()
  {
    World.Boot();
    Player.Start("Introduction");
    // The dot of the shown page has scale 1, and the other dots have 0.8.
    Assert.Equal(1f, Player.Find("Paging/1_dot").transform.localScale.x);
    Assert.Equal(0.8f, Player.Find("Paging/2_dot").transform.localScale.x);
    // A drag that stops on page 2.
    Player.Find("ScrollView").GetComponent<IntroductionPageScrollView>().page = 2;
    Assert.True(Player.Drag("ScrollView", -640));
    // After the drag the scales swap, so page 2's dot becomes the current one.
    Assert.Equal(0.8f, Player.Find("Paging/1_dot").transform.localScale.x);
    Assert.Equal(1f, Player.Find("Paging/2_dot").transform.localScale.x);
    Click("StartButton");
    Scene("Agreement");
  }

  [Fact]
  public void AgreementGoesToRegistration()
  {
    World.Boot();
    Player.Start("Agreement");
    Click("AgreeButton");
    Scene("Registration");
  }

  [Fact]
  public void RegistrationChecksTheNicknameConfirmsAndOpensTop()
  {
    World.Boot();
    Session.Clear();
    Player.Start("Registration");
    // AppConfig.sceneNames ends with the scene just started.
    Assert.Equal("Registration", Norridor.AppConfig.sceneNames[Norridor.AppConfig.sceneNames.Count - 1]);
    Click("RegisterButton");
    Assert.True(Shows(Localization.Get("error_nickname_empty")));
    // While the error box is open, RegisterButton takes no clicks.
    Assert.False(Player.Click("RegisterButton"));
    Click("OK");
    // A nickname of spaces counts as empty and gives the same error.
    Assert.True(Player.Type("NicknameInput", "   "));
    Click("RegisterButton");
    Assert.True(Shows(Localization.Get("error_nickname_empty")));
    Click("OK");
    Assert.True(Player.Type("NicknameInput", "はなこ"));
    Click("RegisterButton");
    string confirm = Localization.Get("confirm_registration").Replace("\n", " / ");
    Assert.True(Shows(confirm));
    // Declining the confirmation registers nothing, so Session stays absent.
    Click("No");
    Assert.False(Session.Exists);
    Click("RegisterButton");
    Click("Yes");
    Assert.True(Shows(Localization.Get("finish_registration")));
    Assert.Equal("START", Text("OK/Label"));
    Assert.True(Session.Exists);
    // Registration reports a CPA line with point=1 and the new user's uid.
    Assert.Contains(eeafPlugin.Reported, l => l.StartsWith("CPA") && l.Contains("point=1 uid=" + Session.Uid));
    Click("OK");
    Scene("Top");
    Assert.True(Shows("UserName: はなこ"));
  }

  [Fact]
  public void TopStartUpShowsUserFruitsGaugeAndTitles()
  {
    World.NewUser("top");
    Top();
    // Counters are shown with three digits, so one fruit reads "001".
    Assert.Equal("top", Text("UserName"));
    Assert.Equal("001", Text("ItemBar/StarFruits"));
    Assert.Equal("001", Text("ItemBar/MiracleFruits"));
    Assert.Equal("000", Text("Cherry/RecoveryTime"));
    Assert.Contains("BGM: sound: bgm (loop)", Player.Screen());
    for (int i = 1; i <= 5; i++)
    {
      // Cherries 1 to 5 are all active for a new user.
      Assert.True(Active("Cherry/Cherry" + i));
      // Release order: the newest title first.
      Assert.Equal("pc_soft_" + (6 - i) + "_thumb", Sub("GameTitle(Clone)#" + i, "Image").GetComponent<UITexture>().mainTexture.name);
    }
  }

  /// <summary>
  /// Joins the third '_' field of each tile's texture name in child order. For example, tiles
  /// "pc_soft_3_thumb" and "pc_soft_1_thumb" give "31", and a tile with no texture adds "-".
  /// </summary>
  static string Titles()
  {
    string s = "";
    foreach (Transform t in Player.Find("TitleList").transform)
    {
      UITexture image = t.GetComponentInChildren<UITexture>();
      s += image.mainTexture == null ? "-" : image.mainTexture.name.Split('_')[2];
    }
    return s;
  }

  [Fact]
  public void TopSideMenuGenresSortBarAndTitle()
  {
    World.NewUser("navi");
    Top();
    Click("MenuButton");
    Assert.True(Active("SideMenu"));
    // Opening the side menu slides MainContents to x = 450, and a second click on MenuButton
    // closes the menu.
    Assert.True(Player.WaitUntil(() => Player.Find("MainContents").transform.localPosition.x == 450f, 5));
    Click("MenuButton");
    Assert.True(Player.WaitUntil(() => !Active("SideMenu"), 5));
    Menu("MessageButton");
    Assert.Equal("MESSAGE", Text("NavigationBar/Label(title)"));
    Menu("SettingButton");
    Assert.Equal("SETTING", Text("NavigationBar/Label(title)"));

    Menu("GenreItem(Clone)#3");
    Assert.Equal("学園", Text("NavigationBar/Label(title)_jp"));
    // The wait's result is ignored, and the Assert that follows reports the actual string on
    // failure. The same pattern repeats below.
    Player.WaitUntil(() => Titles() == "31", 15);
    Assert.Equal("31", Titles());
    // The genre view has no third sort button, and its second sort button is the A-to-Z one.
    Assert.False(Active("3_Sort"));
    Assert.Equal("sort_AtoZ", Player.Find("2_Sort").GetComponent<UISprite>().spriteName);
    Click("2_Sort");
    Assert.Equal("カナ順", Text("SortLabel"));
    Player.WaitUntil(() => Titles() == "13", 15);
    Assert.Equal("13", Titles());
    // The arrow moves to sit under the chosen sort button.
    Assert.Equal(Player.Find("2_Sort").transform.localPosition.x, Player.Find("SortBar/Arrow").transform.localPosition.x);

    Menu("TopButton");
    Assert.Equal("TOP PAGE", Text("NavigationBar/Label(title)"));
    Player.WaitUntil(() => Titles() == "54321", 15);
    Assert.Equal("54321", Titles());
    // On Top the second sort is by recommendation, giving "215", and the third is history.
    Click("2_Sort");
    Assert.Equal("おすすめ", Text("SortLabel"));
    Player.WaitUntil(() => Titles() == "215", 15);
    Assert.Equal("215", Titles());
    Click("3_Sort");
    Assert.Equal("履歴", Text("SortLabel"));
    // Back on the first sort, the list returns to release order, "54321".
    Click("1_Sort");
    Player.WaitUntil(() => Titles() == "54321", 15);
    Assert.Equal("54321", Titles());
    // Tile #1 is the newest title, pc_soft_5.
    Click("GameTitle(Clone)#1");
    Scene("CharacterSelect");
    Assert.True(Shows("Title: 時計塔の魔法使い"));
  }

  [Fact]
  public void MessagesListAndDetail()
  {
    World.NewUser("mail");
    Top();
    Menu("MessageButton");
    Assert.True(Shows("Date#1: 2024/04/01"));
    Assert.Equal("ミラクルフルーツをどうぞ", SubText("MessageItem(Clone)#2", "Title"));
    Assert.Equal("コンティニューに使えるミラクルフルーツです。", SubText("MessageItem(Clone)#2", "Body"));
    // An unread message has the message_new icon. After its detail is viewed, Top shows
    // message_open for it.
    Assert.Equal("message_new", Sub("MessageItem(Clone)#2", "Icon").GetComponent<UISprite>().spriteName);
    Click("MessageItem(Clone)#2");
    Scene("MessageDetail");
    Assert.Equal("miracleFruit_image", Player.Find("ItemImage").GetComponent<UISprite>().spriteName);
    Assert.Equal("コンティニューに使えるミラクルフルーツです。", Text("Body"));
    Click("BackButton");
    Scene("Top");
    Assert.True(Shows("Icon#2: sprite message_open"));
    // A gift opens with the shop list that Top's start-up chain loads; it ends with the user.
    Assert.True(Player.WaitUntil(() => Active("UserName") && Text("UserName").Length > 0, 15));
    // Message #3 is a gift, and its detail shows the star fruit image.
    Click("MessageItem(Clone)#3");
    Scene("MessageDetail");
    Assert.True(Shows("ItemImage: sprite starFruit_image"));
  }

  [Fact]
  public void SettingsPagesAndInquiryMail()
  {
    World.NewUser("せってい");
    Top();
    Menu("SettingButton");
    Assert.True(Shows("Nickname: せってい"));
    // Each row holds the button to click, the title text expected on the screen and the page text.
    // Most titles are in the _jp label, but the privacy page uses the plain title label.
    string[,] pages = { { "HowToPlayButton", "Label(title)_jp: 遊び方", "遊び方" }, { "ConventionsButton", "Label(title)_jp: 特定商取引法表記", "特定商取引法に基づく表記" }, { "UserAgreementButton", "Label(title)_jp: 利用規約", "利用規約" }, { "PrivacyPolicyButton", "Label(title): プライバシーポリシー", "プライバシーポリシー" } };
    for (int i = 0; i < pages.GetLength(0); i++)
    {
      Click(pages[i, 0]);
      Scene("WebView");
      Assert.True(Shows(pages[i, 1]));
      Assert.True(Shows("Page: web page " + pages[i, 2]));
      Click("BackButton");
      Scene("Top");
      Assert.True(Shows("Nickname: せってい"));
    }
    Click("ContactButton");
    // The contact button's mail URL is the last one opened.
    string url = Player.OpenedUrls[Player.OpenedUrls.Count - 1];
    Assert.StartsWith("mailto:info@support.example?subject=" + Uri.EscapeDataString(Localization.Get("inquiry_mail_subject")), url);
    // The body is everything after "&body=", which is 6 characters long, unescaped.
    string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
    // The body template is filled with the nickname, the operating system, the device model and 1.
    Assert.Equal(string.Format(Localization.Get("inquiry_mail_body"), "せってい", SystemInfo.operatingSystem, SystemInfo.deviceModel, 1), body);
  }

  [Fact]
  public void ShopButtonsOpenTheirShop()
  {
    World.NewUser("shop");
    Top();
    Click("CherryShopButton");
    Assert.True(Shows("チェリー 5個"));
    // While the cherry shop is open, its button takes no clicks. After Close and one short wait it
    // is enabled again.
    Assert.False(Player.Click("CherryShopButton"));
    Click("CherryShop/Close");
    Player.Wait(0.1f);
    Assert.True(Player.Find("CherryShopButton").GetComponent<UIButton>().isEnabled);
    Click("StarFruitShopButton");
    Assert.True(Shows("スターフルーツ 1個"));
    // The star fruit button likewise stays disabled while its own shop is open.
    Assert.False(Player.Find("StarFruitShopButton").GetComponent<UIButton>().isEnabled);
  }

  [Fact]
  public void MyGalleryFromTheSideMenuTogglesHeaderAndFooter()
  {
    World.NewUser("gallery");
    Top();
    Menu("GalleryButton");
    Scene("MyGallery");
    Assert.True(Active("Header") && Active("Footer"));
    // Each tap on the picture toggles the header and the footer together.
    Click("Picture");
    Assert.False(Active("Header") || Active("Footer"));
    Click("Picture");
    Assert.True(Active("Header") && Active("Footer"));
  }

  [Fact]
  public void ZDatabaseSamples()
  {
    World.Boot();
    Player.Start("ZDBExample");
    // Player.Gui presses an on-screen GUI button by its label.
    Assert.True(Player.Gui("Read String"));
    Assert.Contains("String1Enc: 'This is string 1, encrypted'", Player.Screen());
    Assert.True(Player.Gui("Read Vector3"));
    Assert.Contains("Vector3Enc: '(10.0, 20.0, 30.0)'", Player.Screen());

    Player.Start("MaxRecordTest");
    // Steps up to 2100 frames until the final-record line appears. The bound only caps the wait,
    // and the assertion below decides the result.
    for (int i = 0; i < 2100 && !Player.Screen().Contains("Reading Final Record"); i++)
    {
      Player.Frame();
    }
    Assert.Contains("Reading Final Record '100050'", Player.Screen());
  }

  [Fact]
  public void EeafAndStaminaServicesLiveAcrossScenes()
  {
    World.Boot();
    Session.Clear();
    eeafPlugin.Reported.Clear();
    Player.Start("Agreement");
    // Starting a scene first reports ADINIT, CPI and then DAU twice, compared by the first word of
    // each line.
    Assert.Equal(new[] { "ADINIT", "CPI", "DAU", "DAU" }, eeafPlugin.Reported.ConvertAll(l => l.Split(' ')[0]).ToArray());
    StaminaManager stamina = StaminaManager.Instance;
    Click("AgreeButton");
    Scene("Registration");
    // A scene change reports nothing more, and the same StaminaManager object survives it and
    // stays active.
    Assert.Equal(4, eeafPlugin.Reported.Count);
    Assert.Same(stamina, StaminaManager.Instance);
    Assert.True(stamina.gameObject.activeInHierarchy);
    // One pause and resume adds exactly one DAU line.
    Player.Pause(true);
    Player.Pause(false);
    Assert.Equal(5, eeafPlugin.Reported.Count);
    Assert.Equal("DAU", eeafPlugin.Reported[4].Split(' ')[0]);
    Player.Start("Agreement");
    // A later scene start does not report ADINIT again.
    Assert.DoesNotContain("ADINIT", eeafPlugin.Reported.GetRange(5, eeafPlugin.Reported.Count - 5));
  }

  // Opens CharacterSelect on the first title (three characters) from Top.
  static void Characters()
  {
    Top();
    // Tile #5 is the oldest title, pc_soft_1, in the newest-first order.
    Click("GameTitle(Clone)#5");
    Scene("CharacterSelect");
    Assert.True(Shows("Name: 春野さくら"));
  }

  [Fact]
  public void CharacterSelectShowsTitleAndStepsThroughCharacters()
  {
    World.NewUser("chara");
    // A thumbnail whose download fails loads again on its retry, five seconds later.
    World.Server.FailNext["character/image"] = 500;
    Characters();
    Assert.Equal("さくら坂の約束", Text("Title"));
    Assert.Equal("桜並木の坂道で交わした約束。\n春の学園恋愛アドベンチャー。", Text("Description"));
    Assert.Equal("pc_soft_1_thumb", Player.Find("Cover").GetComponent<UITexture>().mainTexture.name);
    Assert.True(Shows("Brand: ひだまりソフト"));
    Assert.True(Shows("Genre: 恋愛アドベンチャー,学園"));
    // All three thumbnails end up loaded, including the one whose first download failed.
    Assert.True(Shows("Image#3: texture character_3_thumb"));
    Assert.True(Shows("texture character_1_thumb") && Shows("texture character_2_thumb"));
    Assert.True(Shows("StarFruits: 001"));
    // The first star is off while no stage of the title is cleared.
    Assert.True(Active("Star1/Star_Off"));
    Assert.False(Player.Click("PrevButton"));
    Click("NextButton");
    Assert.True(Shows("Name: 日向まひる"));
    // NextButton is disabled on the last character, and PrevButton on the first.
    Assert.False(Player.Find("NextButton").GetComponent<UIButton>().isEnabled);
    Click("PrevButton");
    Assert.True(Shows("Name: 桐島しおり"));
    Click("PrevButton");
    Assert.True(Shows("Name: 春野さくら"));
    Assert.False(Player.Find("PrevButton").GetComponent<UIButton>().isEnabled);
    // A drag that stops on the second page.
    Assert.True(Player.Drag("ScrollView", -128));
    // The name box follows the page reached by dragging, and PrevButton becomes enabled there.
    Assert.Equal("桐島しおり", Text("NameBox/Name"));
    Assert.True(Player.Find("PrevButton").GetComponent<UIButton>().isEnabled);
    Click("PrevButton");
    Assert.True(Shows("Name: 春野さくら"));
    // The full-size picture in the popup also loads after one failed request.
    World.Server.FailNext["character/image"] = 500;
    Click("NameBox");
    Assert.True(Shows("Picture: texture character_1_original"));
    Assert.Equal("明るい幼なじみ。\n坂の上の家に住む。", Text("CharacterPopup/Description"));
    Click("CharacterPopup/CloseButton");
    Click("PlayButton");
    Scene("ItemStageSelect");
    Assert.True(Shows("CharacterName: 春野さくら"));
    Click("BackButton");
    Scene("CharacterSelect");
    Click("BackButton");
    Scene("Top");
  }

  [Fact]
  public void ItemStageSelectListsStagesAndStartsThePuzzle()
  {
    World.NewUser("stage");
    Characters();
    Click("PlayButton");
    Scene("ItemStageSelect");
    Assert.True(Shows("Status_en: PLAY!"));
    // Stage 2 is locked for a new user, and stage 1 is selected with no high score.
    Assert.Equal("選択不可", SubText("StageItem(Clone)#2", "StatusBg/Status_ja"));
    Assert.Equal("1", Text("StageNumber"));
    Assert.Equal("0", Text("HighScore"));
    Assert.Equal(GamePlay.GetRequirementText(1), Text("Condition"));
    Assert.True(Active("StageImage/Lock"));
    // Tapping the locked stage 3 leaves stage 1 selected.
    Click("StageItem(Clone)#3");
    Assert.Equal("1", Text("StageNumber"));
    Click("StageImage");
    // Full screen switches the orientation to AutoRotation, and closing it sets a fixed
    // orientation again.
    Assert.True(Active("FullScreen"));
    Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
    Click("FullScreen/CloseButton");
    Assert.False(Active("FullScreen"));
    Assert.NotEqual(ScreenOrientation.AutoRotation, Screen.orientation);
    Assert.True(Player.WaitUntil(() => Active("StarFruitToggle"), 15));
    Assert.True(Player.Toggle("StarFruitToggle"));
    AudioSource bgm = UnityEngine.Object.FindObjectOfType<AudioSourceManage>().bgmAudioSource;
    Assert.True(bgm.isPlaying);
    Click("PlayButton");
    Scene("PazzleMain");
    // Entering the puzzle stops the BGM. The star fruit toggle carries through as starFruits = 1.
    Assert.False(bgm.isPlaying);
    Assert.Equal(1, GameDataTransfer.Instance.starFruits);
    Assert.Equal(1, GameDataTransfer.Instance.playGame.stage_id);

    // With no cherry left, Play says so.
    for (int i = 0; i < 4; i++)
    {
      bool played = false;
      NorridorApi.Instance.PlayGame(r => played = r.Success, 101, 0);
      Assert.True(Player.WaitUntil(() => played, 15));
    }
    Click("QuitButton");
    Scene("ItemStageSelect");
    Assert.True(Shows("Status_en: PLAY!"));
    Click("PlayButton");
    Assert.True(Shows("チェリーが足りません"));
    Click("OK");
    Click("BackButton");
    Scene("CharacterSelect");
    Assert.True(Shows("Title: さくら坂の約束"));
  }

  static void Result(int stage, bool clear)
  {
    // Fills the result transfer singleton with a made-up play and moves to GameResult. game_id is
    // 100 + stage, so stage 1 gives 101, whose game_101_original picture the clear animation
    // shows.
    GameResultDataTransfer r = GameResultDataTransfer.Instance;
    r.playGame = new Game { game_id = 100 + stage, stage_id = stage };
    r.score = 1234;
    r.clear_flag = clear;
    r.selectedSoft = new PCSoft { pc_soft_id = 1, brand_id = 1, genre_ids = "1,3", pc_soft_name = "さくら坂の約束", description = "" };
    r.selectedCharacter = new Character { character_id = 1, character_name = "春野さくら", description = "" };
    // The CharacterSelect transfer needs the same title so that the way back shows it.
    CharacterSelectDataTransfer.Instance.selectedSoft = r.selectedSoft;
    // Cleared so each call's CPA checks see only this result's reports.
    eeafPlugin.Reported.Clear();
    r.TransferScene("GameResult");
    Scene("GameResult");
  }

  [Fact]
  public void GameResultClearAndFailure()
  {
    World.NewUser("result");
    Result(1, true);
    string sounds = Player.Screen();
    Assert.Contains("Sound: sound: game_clear", sounds);
    Assert.Contains("ClearBGM: sound: clear_bgm (loop)", sounds);
    GameResultController c = Player.Find("GameResult").GetComponent<GameResultController>();
    Assert.True(Shows("animation playing, picture gameEndAnimation/LWF/gameEndAnimation/gazou = game_101_original"));
    // The animation's material is drawn with render queue 3000.
    Assert.Equal(3000, c.LWFObject.GetComponent<Renderer>().materials[0].renderQueue);
    // MainUI stays hidden during the clear animation until OK is pressed.
    Assert.False(Active("MainUI"));
    // A cleared stage 1 reports a CPA line with point=3.
    Assert.Contains(eeafPlugin.Reported, l => l.StartsWith("CPA") && l.Contains("point=3"));
    Click("OkButton");
    Assert.True(Shows("Score: 1234"));
    Assert.Equal("1", Text("MainUI/Stage"));
    Assert.False(Active("LWFObject"));
    Click("RightButton");
    Scene("ItemStageSelect");
    Assert.True(Shows("CharacterName: 春野さくら"));

    Result(2, false);
    // A failure shows FAILED..., plays game_over, shows no animation or OK button, and reports no
    // CPA.
    Assert.Equal("FAILED...", Text("MainUI/Result"));
    Assert.Equal("game_over", Player.Find("GameResult").GetComponent<GameResultController>().audioSource.clip.name);
    Assert.False(Active("LWFObject") || Active("OkButton"));
    Assert.DoesNotContain(eeafPlugin.Reported, l => l.StartsWith("CPA"));
    Click("LeftButton");
    Scene("Top");

    Result(5, false);
    // Stage 5 reports a CPA line with point=5 even with clear_flag false.
    Assert.Contains(eeafPlugin.Reported, l => l.StartsWith("CPA") && l.Contains("point=5"));
    Click("CharacterSelectButton");
    Scene("CharacterSelect");
    Assert.True(Shows("Title: さくら坂の約束"));
  }

  [Fact]
  public void NewUserClearsStageOne()
  {
    World.Boot();
    Session.Clear();
    // Fixes GamePlay's seed so the board played by the swap loop is the same on every run.
    GamePlay.Seed = 3;
    Player.Start("Registration");
    Assert.True(Player.Type("NicknameInput", "ぷれいやー"));
    Click("RegisterButton");
    Click("Yes");
    Assert.True(Shows("START"));
    Click("OK");
    Scene("Top");
    Assert.True(Shows("Image#5: texture pc_soft_1_thumb"));
    Click("GameTitle(Clone)#5");
    Scene("CharacterSelect");
    Assert.True(Shows("Name: 春野さくら"));
    Click("PlayButton");
    Scene("ItemStageSelect");
    Assert.True(Shows("Status_en: PLAY!"));
    Click("PlayButton");
    Scene("PazzleMain");
    GamePlay play = Player.Find("GamePlay").GetComponent<GamePlay>();
    Assert.True(Player.WaitUntil(() => play.state == GameState.Playing, 15));
    // SwapLine is called until the state leaves Playing, which must end in GameClear.
    while (play.state == GameState.Playing)
    {
      PuzzleTests.SwapLine(play);
    }
    Assert.Equal(GameState.GameClear, play.state);
    Scene("GameResult");
    Click("OkButton");
    Click("RightButton");
    Scene("ItemStageSelect");
    // Stage 1 now reads CLEAR!, and stage 2 is unlocked and selected.
    Assert.True(Shows("Status_en#1: CLEAR!"));
    Assert.Equal("PLAY!", SubText("StageItem(Clone)#2", "StatusBg/Status_en"));
    Assert.Equal("2", Text("StageNumber"));
    // The play cost one cherry, so Cherry5 goes and Cherry4 stays.
    Assert.True(Player.WaitUntil(() => !Active("Cherry/Cherry5"), 15));
    Assert.True(Active("Cherry/Cherry4"));
    Click("StageItem(Clone)#1");
    Assert.Equal("1", Text("StageNumber"));
    Assert.Contains("SE: sound: button", Player.Screen());
    Click("BackButton");
    Scene("CharacterSelect");
    Assert.True(Shows("Name: 春野さくら"));
    // With stage 1 cleared, the first star is on and the second is still off.
    Assert.False(Active("Star1/Star_Off"));
    Assert.True(Active("Star2/Star_Off"));

    // The history holds one title; a tap on the placeholder tile beside it stays on Top.
    Click("BackButton");
    Scene("Top");
    Click("3_Sort");
    // "1-" is the single history title followed by a placeholder tile with no texture.
    Assert.True(Player.WaitUntil(() => Titles() == "1-", 15));
    Click("GameTitle(Clone)#2");
    Player.Wait(0.5f);
    Assert.Equal("Top", Application.loadedLevelName);
  }
}
