/*
 * Builds each scene's objects in code: every Setup method calls AddCommon, makes a root
 * GameObject, adds the scene's controller and fills its public fields with labels, buttons,
 * sprites, grids and prefabs loaded from Resources. Views meant to appear later are built in full,
 * then turned off with SetActive(false). NewScene is the shared start for controllers derived from
 * SceneController, giving them a titled navigation bar. AddItemBar (fruit labels, cherry gauge,
 * shop buttons) is reused by Top, CharacterSelect and ItemStageSelect. AddSortBar and AddArrow
 * wire NGUI buttons to more than one target.
 */
using UnityEngine;
using App.Controller;
using App.Widget;

/// <summary>
/// The scene setups (PazzleMain's is in Startup.Puzzle.cs): the objects, components and links
/// each scene's scripts use, named as a player clicks them.
/// </summary>
public static partial class Startup
{
	private static void SetupNews()
	{
		AddCommon();
		GameObject root = new GameObject("News");
		NewsController controller = root.AddComponent<NewsController>();
		GameObject web = CommonParts.Child(root, "WebView");
		controller.webview = web.AddComponent<ScalableWebView>();
		// Both a development and a production URL are stored; nothing in this setup chooses
		// between them.
		controller.webview.developmentUrl = "http://app.dev.example/static/news";
		controller.webview.productionUrl = "http://app.production.example/static/news";
		// Loaded (and shown) by the controller once the start-up checks are through.
		web.SetActive(false);
		CommonParts.Button(root, "StartButton", "START", controller, "OnStart");
	}

	private static void SetupIntroduction()
	{
		AddCommon();
		GameObject root = new GameObject("Introduction");
		IntroductionController controller = root.AddComponent<IntroductionController>();

		GameObject scroll = CommonParts.Child(root, "ScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIScrollView>();
		IntroductionPageScrollView pages = scroll.AddComponent<IntroductionPageScrollView>();
		string[] texts = { "PCゲームのキャラクターとパズルで遊ぼう", "3つそろえて消すパズルで10ステージに挑戦", "クリアしてキャラクターのイラストを集めよう" };
		for (int i = 0; i < texts.Length; i++)
		{
			// Pages are laid out 640 apart on x: "Page1" at 0, "Page2" at 640, "Page3" at 1280, so
			// each text fills one page width.
			SceneParts.At(CommonParts.Label(scroll, "Page" + (i + 1), texts[i]).gameObject, 640f * i, 0f);
		}

		// Dots named "N_dot": the current page's dot is full size.
		pages.paging = CommonParts.Child(root, "Paging");
		// Set before the dots are made, because the scale test below reads it; the page number is
		// 1-based while the texts array is 0-based.
		pages.page = 1;
		// One dot per text, so adding a text adds both a page and a dot: "1_dot" at x 30 with
		// scale 1, "2_dot" at 60 and "3_dot" at 90 with scale 0.8.
		for (int i = 1; i <= texts.Length; i++)
		{
			GameObject dot = SceneParts.At(SceneParts.Sprite(pages.paging, i + "_dot", "dot").gameObject, 30f * i, -400f);
			dot.transform.localScale = i == pages.page ? new Vector3(1, 1) : new Vector3(0.8f, 0.8f);
		}
		CommonParts.Button(root, "StartButton", "はじめる", controller, "OnStart");
	}

	private static void SetupAgreement()
	{
		AddCommon();
		GameObject root = new GameObject("Agreement");
		CommonParts.Label(root, "Text", "利用規約に同意のうえ、ご利用ください。");
		// No controller here: the button's GoToScene takes its target from BaseConfig instead of a
		// literal name.
		SceneParts.Button<GoToScene>(root, "AgreeButton", "同意する").sceneName = BaseConfig.RegistrationSceneName;
	}

	private static void SetupRegistration()
	{
		AddCommon();
		GameObject root = new GameObject("Registration");
		RegistrationController controller = root.AddComponent<RegistrationController>();
		CommonParts.Label(root, "Caption", "ニックネームを入力してください");
		// The nickname comes from this UIInput when the register button calls RegisterUser.
		controller.nicknameInput = CommonParts.Child(root, "NicknameInput").AddComponent<UIInput>();
		CommonParts.Button(root, "RegisterButton", "登録", controller, "RegisterUser");
	}

	private static void SetupTop()
	{
		AddCommon();
		GameObject root = new GameObject("Top");
		root.AddComponent<SoundManageBGM>();
		MainController main = root.AddComponent<MainController>();
		// Passes null where NewScene passes the scene's controller; this bar gets a MENU button
		// added to it instead.
		main.navigationBar = SceneParts.NavigationBar(root, string.Empty, null);
		CommonParts.Button(main.navigationBar, "MenuButton", "MENU", main, "SideMenuOpenButtonHandler");

		// The three views in kViewKind order; the shown one gets viewWillAppear.
		main.mainContents = CommonParts.Child(root, "MainContents");
		GameObject topView = CommonParts.Child(main.mainContents, "TopView");
		topView.AddComponent<UIPanel>();
		topView.AddComponent<UIScrollView>();
		TopController top = topView.AddComponent<TopController>();
		top.scrollVIewObj = topView;
		GameObject titles = CommonParts.Child(topView, "TitleList");
		GameTitleListView titleList = titles.AddComponent<GameTitleListView>();
		// The cast applies to whatever Resources.Load returns; a missing prefab leaves the field
		// null rather than failing here.
		titleList.gameTitlePrefab = (GameObject)Resources.Load("Prefabs/GameTitle");
		titleList.grid = titles.AddComponent<UIGrid>();
		// Two titles per grid row.
		titleList.grid.maxPerLine = 2;

		GameObject messageView = CommonParts.Child(main.mainContents, "MessageView");
		MessageController messages = messageView.AddComponent<MessageController>();
		messages.scrollVIewObj = messageView;
		messages.mainController = main;
		GameObject messageList = CommonParts.Child(messageView, "MessageList");
		messages.messageListView = messageList.AddComponent<MessageListView>();
		// List events go to the MessageView object, which holds the MessageController.
		messages.messageListView.eventHandler = messageView;
		messages.messageListView.giftItemPrefab = (GameObject)Resources.Load("Prefabs/MessageItem");
		messages.messageListView.grid = messageList.AddComponent<UIGrid>();
		// One message per row.
		messages.messageListView.grid.maxPerLine = 1;
		// Message and setting views start off, leaving topView, index 0 of mainContentsList, as
		// the view shown at start.
		messageView.SetActive(false);

		GameObject settingView = CommonParts.Child(main.mainContents, "SettingView");
		SettingController setting = settingView.AddComponent<SettingController>();
		setting.nickName = CommonParts.Label(settingView, "Nickname", string.Empty);
		CommonParts.Button(settingView, "HowToPlayButton", "遊び方", setting, "HowToPlayButtonHandler");
		CommonParts.Button(settingView, "ContactButton", "お問い合わせ", setting, "ContactButtonHandler");
		CommonParts.Button(settingView, "ConventionsButton", "特定商取引法表記", setting, "ConventionsButtonHandler");
		CommonParts.Button(settingView, "UserAgreementButton", "利用規約", setting, "UserAgreementButtonHandler");
		CommonParts.Button(settingView, "PrivacyPolicyButton", "プライバシーポリシー", setting, "PrivacyPolicyButtonHandler");
		settingView.SetActive(false);
		main.mainContentsList = new GameObject[] { topView, messageView, settingView };

		// A tap on the covered contents closes the side menu.
		main.mainContentsOverly = CommonParts.Button(main.mainContents, "Overlay", string.Empty, main, "SideMenuOpenButtonHandler");
		// Hidden at start; it calls the same handler as the MENU button.
		main.mainContentsOverly.SetActive(false);

		main.nickName = CommonParts.Label(root, "UserName", string.Empty);
		// The three labels and the gauge reach MainController through the out parameters; the bar
		// itself is returned.
		main.itemBar = AddItemBar(root, out main.starFruitsLabel, out main.miracleFruitsLabel, out main.cherryGauge);
		// The TopController is passed so the sort buttons can call its ordering handlers directly.
		main.sortBar = AddSortBar(root, top);

		main.sideMenuContents = CommonParts.Child(root, "SideMenu");
		CommonParts.Button(main.sideMenuContents, "TopButton", "TOP", main, "OnClickTopButton");
		CommonParts.Button(main.sideMenuContents, "MessageButton", "メッセージ", main, "OnClickMessageButton");
		CommonParts.Button(main.sideMenuContents, "SettingButton", "設定", main, "OnClickSettingButton");
		// A literal scene name here, while the Agreement scene takes its target from BaseConfig.
		SceneParts.Button<GoToScene>(main.sideMenuContents, "GalleryButton", "マイギャラリー").sceneName = "MyGallery";
		GameObject genres = CommonParts.Child(main.sideMenuContents, "Genres");
		GenreListView genreList = genres.AddComponent<GenreListView>();
		genreList.genrePrefab = (GameObject)Resources.Load("Prefabs/GenreItem");
		// MainController first: it shows the title view, which then takes the genre (an inactive
		// object gets no messages).
		genreList.eventHandlers = new GameObject[] { root, topView };
		genreList.grid = genres.AddComponent<UIGrid>();
		genreList.grid.maxPerLine = 1;
	}

	// The sort bar: buttons "N_Sort" (SortBarManage reads N) that order the title list and move
	// the arrow.
	private static GameObject AddSortBar(GameObject root, TopController top)
	{
		GameObject bar = CommonParts.Child(root, "SortBar");
		SortBarManage sort = bar.AddComponent<SortBarManage>();
		sort.textBarLabel = CommonParts.Label(bar, "SortLabel", string.Empty).gameObject;
		sort.arrow = SceneParts.Sprite(bar, "Arrow", "sort_arrow").gameObject;
		GameObject buttons = CommonParts.Child(bar, "Buttons");
		sort.grid = buttons.AddComponent<UIGrid>();
		sort.grid.maxPerLine = 3;
		// The two arrays run in parallel: index i gives a button its sprite and its TopController
		// handler, e.g. i = 1 makes "2_Sort" with "sort_recommend" calling
		// OnSelectRecommendOrAtoZ.
		string[] sprites = { "sort_new", "sort_recommend", "sort_history" };
		string[] handlers = { "OnSelectNew", "OnSelectRecommendOrAtoZ", "OnSelectPlayHistory" };
		// Sized from sprites, so handlers must have at least as many entries.
		sort.buttons = new GameObject[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			GameObject button = CommonParts.Child(buttons, (i + 1) + "_Sort");
			// Placed by hand at one cell width per index: x = 0, cellWidth and 2 × cellWidth.
			SceneParts.At(button, sort.grid.cellWidth * i, 0f);
			button.AddComponent<UISprite>().spriteName = sprites[i];
			UIButton uiButton = button.AddComponent<UIButton>();
			// Two delegates per click, run in list order: first SortBarManage gets the pressed
			// button, then TopController sorts the titles.
			uiButton.onClick.Add(new EventDelegate(sort, "SortButtonOnClickHandler", button));
			uiButton.onClick.Add(new EventDelegate(top, handlers[i]));
			sort.buttons[i] = button;
		}
		return bar;
	}

	/// <summary>
	/// Fruit counts, the cherry gauge and the three shop buttons, each with its shop popup;
	/// a finished purchase reaches the root's controller (OnBuyItemFinished).
	/// </summary>
	private static GameObject AddItemBar(GameObject root, out UILabel starFruits, out UILabel miracleFruits, out StaminaGauge gauge)
	{
		GameObject bar = CommonParts.Child(root, "ItemBar");
		GameObject cherry = CommonParts.Child(bar, "Cherry");
		gauge = cherry.AddComponent<StaminaGauge>();
		// One cherry sprite per stamina point, "Cherry1" to "CherryN", all hidden at start; a
		// MaxValue of 0 gives none.
		gauge.gauges = new UISprite[App.Model.Stamina.MaxValue];
		for (int i = 0; i < gauge.gauges.Length; i++)
		{
			gauge.gauges[i] = SceneParts.Sprite(cherry, "Cherry" + (i + 1), "cherry");
			gauge.gauges[i].gameObject.SetActive(false);
		}
		gauge.recoveryTime = CommonParts.Label(cherry, "RecoveryTime", string.Empty);
		// Each shop button makes its own popup under root, so one item bar adds three popups
		// there: CherryShop, MiracleFruitShop and StarFruitShop.
		AddShopButton(bar, "Cherry", ChangeOverlay_shop.kPopupItemKind.Cherry, root);
		miracleFruits = CommonParts.Label(bar, "MiracleFruits", string.Empty);
		AddShopButton(bar, "MiracleFruit", ChangeOverlay_shop.kPopupItemKind.MiracleFruit, root);
		starFruits = CommonParts.Label(bar, "StarFruits", string.Empty);
		AddShopButton(bar, "StarFruit", ChangeOverlay_shop.kPopupItemKind.StarFruit, root);
		return bar;
	}

	// "KindShopButton" toggles the popup "KindShop" under root (ChangeOverlay_shop).
	private static void AddShopButton(GameObject bar, string kindName, ChangeOverlay_shop.kPopupItemKind kind, GameObject root)
	{
		// Both arguments are root here, while the continue box in the puzzle scene passes itself
		// as the second.
		GameObject shop = AddShopPopup(root, root);
		// Renamed before the overlay copies the names, e.g. kind "Cherry" gives popup "CherryShop"
		// and button "CherryShopButton".
		shop.name = kindName + "Shop";
		ChangeOverlay_shop overlay = SceneParts.Button<ChangeOverlay_shop>(bar, kindName + "ShopButton", "+");
		// The names are copied as they stand now; renaming root or the popup later would leave
		// these strings stale.
		overlay.highOrderObjName = root.name;
		overlay.overlayObjName = shop.name;
		overlay.popupObject = shop;
		overlay.popupItemKind = kind;
	}

	// A scene's start: the common parts, its root with the controller, and the navigation bar
	// whose back button calls the controller.
	private static T NewScene<T>(string name, string title) where T : SceneController<T>
	{
		AddCommon();
		// The GameObject is named after the scene; the constraint on T is what lets navigationBar
		// be set without a cast.
		T controller = new GameObject(name).AddComponent<T>();
		controller.navigationBar = SceneParts.NavigationBar(controller.gameObject, title, controller);
		return controller;
	}

	private static void SetupMessageDetail()
	{
		MessageDetailController controller = NewScene<MessageDetailController>("MessageDetail", "MESSAGE");
		GameObject root = controller.gameObject;
		controller.shopItem = SceneParts.Sprite(root, "ItemImage", string.Empty);
		controller.messageBodyLabel = CommonParts.Label(root, "Body", string.Empty);
		// Two body labels, "Body" and "BodyFull", both empty until the controller fills them.
		controller.messageBodyLabel_full = CommonParts.Label(root, "BodyFull", string.Empty);
	}

	private static void SetupWebView()
	{
		WebViewController controller = NewScene<WebViewController>("WebView", string.Empty);
		GameObject page = CommonParts.Child(controller.gameObject, "Page");
		controller.scalableWebView = page.AddComponent<ScalableWebView>();
		// The controller sets the page's URL, then shows it.
		page.SetActive(false);
	}

	private static void SetupMyGallery()
	{
		AddCommon();
		GameObject root = new GameObject("MyGallery");
		MyGalleryController controller = root.AddComponent<MyGalleryController>();
		PopupController_myGallery popup = root.AddComponent<PopupController_myGallery>();

		// Built by hand rather than through NewScene, since the bar sits inside the popup's header
		// and two components share the root.
		controller.mainContents = CommonParts.Child(root, "MainContents");
		popup.headerView = CommonParts.Child(controller.mainContents, "Header");
		// Parented under the header, so the bar shows and hides with it; like Top's bar it gets no
		// controller.
		controller.navigationBar = SceneParts.NavigationBar(popup.headerView, "MY GALLERY", null);
		CommonParts.Button(controller.navigationBar, "MenuButton", "MENU", controller, "SideMenuOpenButtonHandler");
		// The picture is a button: a tap goes to the popup component, not to MyGalleryController.
		GameObject picture = CommonParts.Button(controller.mainContents, "Picture", string.Empty, popup, "TapHandler");
		picture.AddComponent<UISprite>().spriteName = "gallery_image";
		popup.footerView = CommonParts.Child(controller.mainContents, "Footer");
		CommonParts.Button(popup.footerView, "BackButton", "戻る", controller, "BackButtonHandler");
		// The same overlay as in Top: hidden at start, calling the side-menu handler.
		controller.mainContentsOverly = CommonParts.Button(controller.mainContents, "Overlay", string.Empty, controller, "SideMenuOpenButtonHandler");
		controller.mainContentsOverly.SetActive(false);

		controller.sideMenuContents = CommonParts.Child(root, "SideMenu");
		// The side menu here holds just a TOP button that loads the "Top" scene.
		SceneParts.Button<GoToScene>(controller.sideMenuContents, "TopButton", "TOP").sceneName = "Top";
	}

	private static void SetupCharacterSelect()
	{
		CharacterSelectController controller = NewScene<CharacterSelectController>("CharacterSelect", "CHARACTER");
		GameObject root = controller.gameObject;
		controller.titleLabel = CommonParts.Label(root, "Title", string.Empty);
		controller.descriptionLabel = CommonParts.Label(root, "Description", string.Empty);
		controller.softTexture = SceneParts.Texture(root, "Cover");
		controller.makerLabel = CommonParts.Label(root, "Brand", string.Empty);
		controller.genreLabel = CommonParts.Label(root, "Genre", string.Empty);
		AddItemBar(root, out controller.starFruitsLabel, out controller.miracleFruitsLabel, out controller.cherryGauge);

		// Thumbnails one a page; the panel at x = 0 is page 3 (CharacterSelectPageScrollView).
		controller.scrollViewObj = CommonParts.Child(root, "ScrollView");
		controller.scrollViewObj.AddComponent<UIPanel>();
		controller.scrollViewObj.AddComponent<UIScrollView>();
		CharacterSelectPageScrollView pages = controller.scrollViewObj.AddComponent<CharacterSelectPageScrollView>();
		controller.gridObj = CommonParts.Child(controller.scrollViewObj, "Grid");
		UIGrid grid = controller.gridObj.AddComponent<UIGrid>();
		// One grid cell is one thumbnail width, so stepping a cell moves one page; the pages
		// component must exist before this read.
		grid.cellWidth = pages.thumbnailWidth;
		pages.GridObject = controller.gridObj;
		pages.uiRoot = root;
		pages.previousButon = AddArrow(root, "PrevButton", "<", false, pages, controller);
		pages.nextButon = AddArrow(root, "NextButton", ">", true, pages, controller);

		// The character's name box opens its picture.
		GameObject popup = CommonParts.Child(root, "CharacterPopup");
		// A null caption, since the name comes from the label added inside the box.
		ChangeOverlay_chracter open = SceneParts.Button<ChangeOverlay_chracter>(root, "NameBox", null);
		controller.boxChracterName = CommonParts.Label(open.gameObject, "Name", string.Empty);
		open.controller = controller;
		open.popupObject = popup;
		open.nameLabel = CommonParts.Label(popup, "Name", string.Empty);
		open.descriptionLabel = CommonParts.Label(popup, "Description", string.Empty);
		GameObject picture = CommonParts.Child(popup, "Picture");
		open.itemViewPopup = picture.AddComponent<ChracterItemViewInPopup>();
		open.itemViewPopup.image = picture.AddComponent<UITexture>();
		// The close button points at the popup that holds it.
		SceneParts.Button<ChangeOverlay_image>(popup, "CloseButton", "×").popupObject = popup;
		popup.SetActive(false);

		// Star N shows "on" while its "Star_Off" cover is hidden.
		controller.clearStatusManage = CommonParts.Child(root, "Stars").AddComponent<ClearStatusManage>();
		// Fixed at ten stars, "Star1" to "Star10"; stars[i] holds the "on" sprite whose child is
		// the cover.
		controller.clearStatusManage.stars = new GameObject[10];
		for (int i = 0; i < controller.clearStatusManage.stars.Length; i++)
		{
			GameObject star = SceneParts.Sprite(controller.clearStatusManage.gameObject, "Star" + (i + 1), "star_on").gameObject;
			SceneParts.Sprite(star, "Star_Off", "star_off");
			controller.clearStatusManage.stars[i] = star;
		}
		CommonParts.Button(root, "PlayButton", "PLAY", controller, "PlayButtonHandler");
	}

	private static GameObject AddArrow(GameObject root, string name, string caption, bool next, CharacterSelectPageScrollView pages, CharacterSelectController controller)
	{
		TapArrowButtonHandler arrow = SceneParts.Button<TapArrowButtonHandler>(root, name, caption);
		// The first character is shown first, so there is none before it.
		arrow.GetComponent<UIButton>().isEnabled = next;
		// The arrow gets the object holding the pages component, the "ScrollView" child.
		arrow.scrollView = pages.gameObject;
		arrow.isNextButton = next;
		arrow.controller = controller;
		return arrow.gameObject;
	}

	private static void SetupItemStageSelect()
	{
		ItemStageSelectController controller = NewScene<ItemStageSelectController>("ItemStageSelect", "STAGE SELECT");
		GameObject root = controller.gameObject;
		root.AddComponent<SoundManageBGM>();
		controller.characterName = CommonParts.Label(root, "CharacterName", string.Empty);
		AddItemBar(root, out controller.starFruitsLabel, out controller.miracleFruitsLabel, out controller.cherryGauge);

		// The list is its own grid: each item finds the StageListView on its parent.
		GameObject list = CommonParts.Child(root, "StageList");
		StageListView stages = list.AddComponent<StageListView>();
		// Five stage items per row.
		list.AddComponent<UIGrid>().maxPerLine = 5;
		list.AddComponent<SoundManageSE>();
		stages.stagePrefab = (GameObject)Resources.Load("Prefabs/StageItem");
		controller.stageListView = stages;

		GameObject selected = CommonParts.Child(root, "SelectedStage");
		CommonParts.Label(selected, "StageCaption", "STAGE");
		stages.stageNumLabel = CommonParts.Label(selected, "StageNumber", string.Empty);
		CommonParts.Label(selected, "HighScoreCaption", "HIGH SCORE");
		stages.hightScoreLabel = CommonParts.Label(selected, "HighScore", string.Empty);
		stages.conditionLabel = CommonParts.Label(selected, "Condition", string.Empty);

		// The stage's picture; a tap shows it full screen (rotating with the device), another
		// tap closes it.
		GameObject fullScreen = CommonParts.Child(root, "FullScreen");
		// A null caption: the button shows the stage's texture and a lock sprite instead.
		ChangeOverlay_image image = SceneParts.Button<ChangeOverlay_image>(selected, "StageImage", null);
		image.popupObject = fullScreen;
		stages.mainStageImage = image.gameObject.AddComponent<UITexture>();
		SceneParts.Sprite(image.gameObject, "Lock", "lock");
		SceneParts.Button<ChangeOverlay_image>(fullScreen, "CloseButton", "×").popupObject = fullScreen;
		stages.fullScreenImage = SceneParts.Texture(fullScreen, "Picture");
		// The popup view and the list share one texture, so the picture the list sets is the one
		// shown full screen.
		StagePopupItemView popupView = fullScreen.AddComponent<StagePopupItemView>();
		popupView.image = stages.fullScreenImage;
		popupView.stageListView = stages;
		image.stagePopupItemView = popupView;
		// Scales the same texture when the full-screen object is turned on.
		fullScreen.AddComponent<AutorotateOnEnable>().scalingWidget = stages.fullScreenImage;
		fullScreen.SetActive(false);

		// Shown while the user has a star fruit, else the disabled mark.
		GameObject star = CommonParts.Child(root, "StarFruit");
		// The disabled mark is left on and the enabled group off, so the disabled mark is what
		// shows at start.
		controller.starFruitsDisableObj = SceneParts.Sprite(star, "StarFruitDisabled", "starFruit_disable").gameObject;
		controller.starFruitsEnableObj = CommonParts.Child(star, "StarFruitEnabled");
		controller.starFruitsToggle = CommonParts.Child(controller.starFruitsEnableObj, "StarFruitToggle").AddComponent<UIToggle>();
		// Each change of the toggle calls ChangeToggleStatus on the controller.
		controller.starFruitsToggle.onChange.Add(new EventDelegate(controller, "ChangeToggleStatus"));
		CommonParts.Label(controller.starFruitsToggle.gameObject, "Label", "スターフルーツを使う");
		controller.starFruitsEnableObj.SetActive(false);

		// Lower-case "playButtonHandler", unlike CharacterSelect's "PlayButtonHandler".
		CommonParts.Button(root, "PlayButton", "PLAY", controller, "playButtonHandler");
	}

	private static void SetupGameResult()
	{
		AddCommon();
		GameObject root = new GameObject("GameResult");
		GameResultController controller = root.AddComponent<GameResultController>();
		controller.audioSource = CommonParts.Child(root, "Sound").AddComponent<AudioSource>();
		// A second source on its own child for the looping clear music, so effects on the first
		// source don't cut it off.
		controller.audioSource_clearBGM = CommonParts.Child(root, "ClearBGM").AddComponent<AudioSource>();
		controller.audioSource_clearBGM.clip = new AudioClip { name = "clear_bgm" };
		controller.audioSource_clearBGM.loop = true;
		// The clips sit on the controller rather than on a source.
		controller.gameClearSound = new AudioClip { name = "game_clear" };
		controller.gameOverSound = new AudioClip { name = "game_over" };
		controller.mainCamera = CommonParts.Child(root, "MainCamera");

		// The result animation, with its own camera and the OK that leads to the buttons.
		controller.LWFCamera = CommonParts.Child(root, "LWFCamera");
		controller.LWFObject = CommonParts.Child(controller.LWFCamera, "LWFObject");
		controller.lwfSampleObject = controller.LWFObject.AddComponent<LWFSampleObject>();
		// One material named "gameEndAnimation" on the animation's renderer.
		controller.LWFObject.AddComponent<Renderer>().sharedMaterials = new Material[] { new Material("gameEndAnimation") { name = "gameEndAnimation" } };
		controller.LWFObject.AddComponent<SetRenderQueue>();
		// The OK button sits under the animation's camera, not under the main UI.
		controller.okButton = CommonParts.Button(controller.LWFCamera, "OkButton", "OK", controller, "OkButtonHandler");

		controller.mainUIRoot = CommonParts.Child(root, "MainUI");
		controller.resultLabel = CommonParts.Label(controller.mainUIRoot, "Result", "CLEAR!");
		CommonParts.Label(controller.mainUIRoot, "StageCaption", "STAGE");
		controller.levelLabel = CommonParts.Label(controller.mainUIRoot, "Stage", string.Empty);
		CommonParts.Label(controller.mainUIRoot, "ScoreCaption", "SCORE");
		controller.scoreLabel = CommonParts.Label(controller.mainUIRoot, "Score", string.Empty);
		GameObject popup = CommonParts.Child(controller.mainUIRoot, "Popup");
		// "RightButton" replays and "LeftButton" goes to TOP, while the third button carries its
		// own gotoCharacterSelect component and no controller handler.
		CommonParts.Button(popup, "RightButton", "もう一度", controller, "PopupRightButtonHandler");
		CommonParts.Button(popup, "LeftButton", "TOPへ", controller, "PopupLeftButtonHandler");
		SceneParts.Button<gotoCharacterSelect>(popup, "CharacterSelectButton", "キャラクター選択へ");
		// The result UI starts hidden.
		controller.mainUIRoot.SetActive(false);
	}
}
