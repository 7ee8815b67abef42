// The host's part of the game: builds the three scenes in code, as the scene files would, and boots
// them as a player does. It creates objects and sets inspector fields only; the game's behaviour
// lives in src/.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Static entry point for the host. The scene builders read the three static fields when scene 0 is
/// built, so a caller must set them before Boot for them to reach ConfigCommonScript. Boot brings
/// the game to a ready title screen in one call, and TitleOpen is the check it polls, which a
/// caller can also use afterwards.
/// </summary>
public static class Game
{
	// Ad system written into ConfigCommonScript's inspector field (Editor: no ad service, videos
	// reward at once).
	public static AdControllerScript.EAdSystem adSystem = AdControllerScript.EAdSystem.Editor;
	// Skillz mode written into ConfigCommonScript's inspector field (tests set Exclusive).
	public static ConfigCommonScript.ESkillzSupport skillzSupport = ConfigCommonScript.ESkillzSupport.None;
	// Other inspector values of ConfigCommonScript, set after the scene's own (tests: as another scene
	// file would set them).
	public static System.Action<ConfigCommonScript> configure;

	// Forgets everything, registers the scenes and loads scene 0, then runs frames until the title
	// screen's panel is open with the game scene loaded. Returns the frames run, or -1.
	public static int Boot(string dataPath, int seed = 1, int maxFrames = 1800)
	{
		// Reset runs first so nothing from an earlier boot survives. The data path, seed and scene
		// table are all set after it.
		Host.Reset();
		Host.dataPath = dataPath;
		// The seed is set before any scene is built or started, so every use of UnityEngine.Random
		// during startup repeats for the same seed.
		Random.InitState(seed);
		// The scenes must be registered before LoadScene, which names scene 0 only by its build
		// index, configScene.
		Scenes.Register();
		SceneManager.LoadScene(Scenes.configScene);
		// Frames are counted from 1, so a title screen that opens on the first frame returns 1 and
		// 0 is never returned. A return of -1 means maxFrames frames ran without the title
		// opening; the default of 1800 is 30 seconds at 60 frames per second.
		for (int frame = 1; frame <= maxFrames; ++frame)
		{
			Host.RunFrame();
			// The check runs after each frame rather than before it, so the frame that opens the
			// panel is the one counted and returned.
			if (TitleOpen())
			{
				return frame;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns true only once both controller singletons exist and the title panel reports Open. A
	/// panel in any other state returns false.
	/// </summary>
	public static bool TitleOpen()
	{
		// Unity's Object-to-bool conversion makes each instance check false for a null or
		// destroyed object, and && stops there. So titlescreenPanel is read only when
		// GameControllerScript.instance exists.
		return GameControllerScript.instance && GameSceneScript.instance
			&& GameControllerScript.instance.titlescreenPanel.GetPanelState() == PanelScript.EState.Open;
	}
}

/// <summary>
/// Builds each scene's objects in code when that scene loads, filling the inspector fields its
/// scripts read. The build index constants are how Register and Boot name the scenes.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Build indices for the three scenes. configScene is 0, the one Boot loads first; the others
	/// are reached by index from there.
	/// </summary>
	public const int configScene = 0;
	public const int commonScene = 1;
	public const int gameScene = 2;

	/// <summary>
	/// Pairs each scene's name and build index with the method that builds it. The indices passed
	/// here must stay in step with the constants above.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("ConfigScene", configScene, BuildConfigScene);
		Host.RegisterScene("CommonScene", commonScene, BuildCommonScene);
		Host.RegisterScene("GameScene", gameScene, BuildGameScene);
	}

	// ---------------------------------------------------------------- helpers

	public static GameObject Make(string name, Transform parent, Vector3 localPos)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			// With false, SetParent keeps the object's local values instead of its world position,
			// so the localPosition set next is relative to parent. With no parent, local and world
			// positions are the same.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPos;
		return go;
	}

	/// <summary>
	/// Names the asset and hands the same object back, so a field can be given a named asset in one
	/// expression.
	/// </summary>
	static T Asset<T>(T asset, string name) where T : Object
	{
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// Each call makes a new object. Two calls with the same name give two distinct assets that
	/// only share a name.
	/// </summary>
	static Sprite Sprite(string name) { return Asset(new Sprite(), name); }
	static AudioClip Clip(string name) { return Asset(new AudioClip(), name); }
	static Font Font(string name) { return Asset(new Font(), name); }
	static Material Mat(string name) { return Asset(new Material(), name); }
	/// <summary>
	/// Every texture made here is a 512 by 512 Texture2D.
	/// </summary>
	static Texture Tex(string name) { return Asset(new Texture2D(512, 512), name); }

	/// <summary>
	/// Numbering starts at 1: Sprites("Background", 3) gives Background1, Background2 and
	/// Background3. An n of 0 gives an empty array.
	/// </summary>
	static Sprite[] Sprites(string prefix, int n)
	{
		Sprite[] list = new Sprite[n];
		for (int i = 0; i < n; ++i) list[i] = Sprite(prefix + (i + 1));
		return list;
	}

	/// <summary>
	/// Uses the same numbering as Sprites: Textures("Grid_", 5) gives Grid_1 to Grid_5, each a new
	/// 512 by 512 texture.
	/// </summary>
	static Texture[] Textures(string prefix, int n)
	{
		Texture[] list = new Texture[n];
		for (int i = 0; i < n; ++i) list[i] = Tex(prefix + (i + 1));
		return list;
	}

	/// <summary>
	/// Adds a box collider of the given size centred on the object. A trigger collider reports
	/// overlaps instead of blocking.
	/// </summary>
	static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Makes a child at the parent's origin that holds only a renderer. Because sharedMaterial is
	/// used, every renderer given the same Material object shares it.
	/// </summary>
	static MeshRenderer Model(string name, Transform parent, Material mat)
	{
		MeshRenderer renderer = Make(name, parent, Vector3.zero).AddComponent<MeshRenderer>();
		renderer.sharedMaterial = mat;
		return renderer;
	}

	// ---------------------------------------------------------------- NGUI helpers

	static T Widget<T>(string name, Transform parent, Vector3 pos, int width, int height) where T : UIWidget
	{
		// Shared by the label, sprite, bar and panel helpers. Every NGUI widget gets its own
		// object under parent and an explicit size in pixels.
		T widget = Make(name, parent, pos).AddComponent<T>();
		widget.width = width;
		widget.height = height;
		return widget;
	}

	static UILabel Label(string name, Transform parent, Vector3 pos, string text)
	{
		// Labels default to 400 by 100.
		UILabel label = Widget<UILabel>(name, parent, pos, 400, 100);
		label.text = text;
		return label;
	}

	static UISprite SpriteWidget(string name, Transform parent, Vector3 pos, string spriteName)
	{
		// Atlas sprites are chosen by sprite name and default to 200 by 200.
		UISprite sprite = Widget<UISprite>(name, parent, pos, 200, 200);
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A button whose onClick calls target's method, as wired in the scene's inspector.
	static UIButton Button(string name, Transform parent, Vector3 pos, string spriteName, MonoBehaviour target = null, string method = null)
	{
		// Builds the sprite, makes it a button whose normal state shows that same sprite, and then
		// wires the click.
		UISprite sprite = SpriteWidget(name, parent, pos, spriteName);
		UIButton button = sprite.gameObject.AddComponent<UIButton>();
		button.normalSprite = spriteName;
		OnClick(button, target, method);
		return button;
	}

	static void OnClick(UIButton button, MonoBehaviour target, string method)
	{
		// A null target leaves onClick empty. Otherwise the method is named by string, so it must
		// match a method on target's class for the click to reach it.
		if (target != null)
		{
			button.onClick.Add(new EventDelegate(target, method));
		}
	}

	static UIBarSliderScript Bar(string name, Transform panel, Vector3 pos, UIBarSliderScript.ESide side)
	{
		// Shortcut for a bar drawn as an atlas sprite. The generic form lets a bar be a UI2DSprite
		// instead, as the title's start icon bar is.
		return Bar<UISprite>(name, panel, pos, side);
	}

	static UIBarSliderScript Bar<T>(string name, Transform panel, Vector3 pos, UIBarSliderScript.ESide side) where T : UIWidget
	{
		// Every bar is a 1080 by 300 widget with slide speed 0.25. side picks the edge it moves
		// from, or Fade.
		T widget = Widget<T>(name, panel, pos, 1080, 300);
		UIBarSliderScript bar = widget.gameObject.AddComponent<UIBarSliderScript>();
		bar.side = side;
		bar.speed = 0.25f;
		return bar;
	}

	// Panel object: a full-screen widget the bars slide within, and the panel script.
	static T Panel<T>(string name, Transform root) where T : PanelScript
	{
		// The area matches the 1080 by 1920 layout the panels use. Both bar lists start empty; the
		// shop and pause builders add their bar to both, while the other builders put bars in
		// their script's own fields.
		UIWidget area = Widget<UIWidget>(name, root, Vector3.zero, 1080, 1920);
		T panel = area.gameObject.AddComponent<T>();
		panel.allBars = new List<UIBarSliderScript>();
		panel.openOrder = new List<UIBarSliderScript>();
		return panel;
	}

	// ---------------------------------------------------------------- scene 0

	static void BuildConfigScene()
	{
		// The delegate prefab carries its two components and is left inactive. The config only
		// keeps a reference to it.
		GameObject skillzDelegate = Host.CreatePrefab("SkillzDelegate");
		skillzDelegate.AddComponent<SkillzSDK.SkillzDelegateInit>();
		skillzDelegate.AddComponent<SkillzWrapperScript>();
		skillzDelegate.SetActive(false);

		// The config object sits at the scene root. Every value below goes into an inspector field
		// of ConfigCommonScript.
		ConfigCommonScript config = Make("ConfigCommon", null, Vector3.zero).AddComponent<ConfigCommonScript>();
		config.skillzGameID = 1234;
		// Copied from the static on Game, so a test's value must be set before scene 0 is built.
		config.skillzSupport = Game.skillzSupport;
		config.skillzDelegatePrefab = skillzDelegate;
		config.defaultBannerOnFirstPlay = false;
		config.dramemexButtonOverride = Sprite("DramemexButton");
		config.enablePauseFunction = true;
		config.backgroundTextures = Sprites("Background", 3);
		config.useGameSceneAmbient = false;
		config.enableTokensForContinue = true;

		config.iapNoAdsImage = Sprite("IAPNoAds");
		config.androidIABPublicKey = "BILLING-PUBLIC-KEY";
		// The four product arrays run in parallel by index. Product 0 is a non-consumable that
		// removes ads and gives no tokens; product 1 is a consumable that gives 200 tokens and
		// leaves ads on.
		config.productIDs = new string[] { "com.example.thisgame.noads", "com.example.thisgame.tokens200" };
		config.productConsumable = new bool[] { false, true };
		config.productRemoveAds = new bool[] { true, false };
		config.productAwardTokens = new int[] { 0, 200 };

		config.shopButtonImage = Sprite("ShopButton");
		// The shop arrays run in parallel, with five entries each. Entry 0, shopitem1, costs 0 and
		// is also the default item; entry 4 costs 500.
		config.names = new string[] { "Ants", "Ladybirds", "Beetles", "Spiders", "Bees" };
		config.prices = new int[] { 0, 100, 200, 300, 500 };
		config.images = Sprites("ShopItem", 5);
		config.ids = new string[] { "shopitem1", "shopitem2", "shopitem3", "shopitem4", "shopitem5" };
		config.linkedToIAP = new string[] { "", "", "", "", "" };
		config.defaultItem = "shopitem1";
		config.tickAllUnlockedItems = false;
		config.unlockAllItemsWithNoAds = false;

		config.gameLogo = Sprite("GameLogo");
		config.startButtonImage = Sprite("StartButton");
		config.customFont = Font("CustomFont");
		config.ingameFont = Font("IngameFont");
		config.continueFont = Font("ContinueFont");

		// The music clips are new, empty AudioClips, told apart only by their names.
		config.titleMusic = Clip("TitleMusic");
		config.ingameMusic = Clip("IngameMusic");
		config.startupMusic = Clip("StartupMusic");
		config.overrideTokenSound = null;

		config.supportChristmasCountdown = true;

		config.iosAppID = "1000000001";
		config.androidBundleID = "com.example.thisgame";
		config.facebookAppID = "100000000000002";
		config.iosApplicationKey = "IOSFLURRYKEY";
		config.iosApplicationKeyDebug = "IOSFLURRYKEYDEBUG";
		config.androidApplicationKey = "ANDROIDFLURRYKEY";
		config.androidApplicationKeyDebug = "ANDROIDFLURRYKEYDEBUG";
		config.iosLeaderboardName = "ants.highscore";
		config.androidLeaderboardName = "CgkIleaderboard";
		config.androidAchievementIds = new string[] { "CgkIach1", "CgkIach2", "CgkIach3", "CgkIach4", "CgkIach5" };
		config.preScoreShareText = "I scored ";
		config.postScoreShareText = " in Ants! Can you beat me?";
		config.iosShareTitle = "Ants";
		config.facebookInviteLink = "https://fb.me/100000000000003";

		config.iosDramemexID = "thisgame";
		config.androidDramemexID = "thisgame";
		config.desktopDramemexID = "thisgame";
		config.defaultVideoEnabled = true;
		config.defaultAdInterval = 3;
		config.enableDramemexButton = true;
		config.adSystem = Game.adSystem;
		config.enableDefaultBackgrounds = true;
		// A rewarded video and a continue are both worth 20 tokens here. This matches the 20 the
		// continue panel's price label starts with and tokensFor100 in the game scene.
		config.rewardForVideoAd = 20;
		config.defaultTokensForContinue = 20;
		config.musicVolume = 0.5f;
		// Runs last so a test's values replace any set above. When it is null, the scene keeps the
		// values set here.
		if (Game.configure != null)
		{
			Game.configure(config);
		}
	}

	// ---------------------------------------------------------------- scene 1

	static void BuildCommonScene()
	{
		// The sound controller and its AudioSource share one object, along with the click and
		// token clips.
		SFXControllerScript sfx = Make("SFXController", null, Vector3.zero).AddComponent<SFXControllerScript>();
		sfx.gameObject.AddComponent<AudioSource>();
		sfx.click = Clip("Click");
		sfx.collectToken = Clip("CollectToken");

		// These controllers get no fields set here; their components run with their own defaults.
		Make("MusicController", null, Vector3.zero).AddComponent<MusicControllerScript>();
		Make("SocialController", null, Vector3.zero).AddComponent<SocialControllerScript>();
		Make("SkillzWrapper", null, Vector3.zero).AddComponent<SkillzWrapperScript>();

		// NGUI root and its camera.
		GameObject rootObj = Make("UI Root", null, Vector3.zero);
		rootObj.layer = LayerMask.NameToLayer("UI");
		UIRoot uiRoot = rootObj.AddComponent<UIRoot>();
		// UIRootContentScalerScript widens the root from a 1080 height: on a 9:16 screen, the panels'
		// 1080x1920.
		uiRoot.manualHeight = 1080;
		uiRoot.manualWidth = 1080;
		// The root's UIPanel draws every widget below it that has no nearer panel. The global
		// panel, the alert panel and the games scroll view each get their own.
		rootObj.AddComponent<UIPanel>();
		rootObj.AddComponent<UIRootContentScalerScript>();
		// The NGUI camera is a child of the root, orthographic with size 1. Every panel is
		// parented under this camera (ui) rather than directly under the root.
		Camera nguiCamera = Make("Camera", rootObj.transform, Vector3.zero).AddComponent<Camera>();
		nguiCamera.orthographic = true;
		nguiCamera.orthographicSize = 1f;
		Transform ui = nguiCamera.transform;

		// The controller is made before the panels because the title, pause and global builders
		// wire buttons to it. Its panel fields are filled only once all the panels exist.
		GameControllerScript gc = Make("GameController", null, Vector3.zero).AddComponent<GameControllerScript>();
		TitlescreenPanelScript title = BuildTitlePanel(ui, gc);
		ContinuePanelScript cont = BuildContinuePanel(ui);
		ShopPanelScript shop = BuildShopPanel(ui);
		DramemexGamesPanelScript games = BuildGamesPanel(ui);
		PanelScript pause = BuildPausePanel(ui, gc);
		GlobalPanelScript global = BuildGlobalPanel(ui, gc);
		// The alert panel is built, but no controller field refers to it.
		BuildAlertPanel(ui);

		gc.nguiCamera = nguiCamera;
		gc.globalPanelScript = global;
		gc.titlescreenPanel = title;
		gc.continuePanel = cont;
		gc.shopPanel = shop;
		gc.dramemexGamesPanel = games;
		gc.pausePanel = pause;
	}

	static TitlescreenPanelScript BuildTitlePanel(Transform ui, GameControllerScript gc)
	{
		TitlescreenPanelScript title = Panel<TitlescreenPanelScript>("TitlescreenPanel", ui);
		Transform t = title.transform;
		// The title bar slides from the top at y 700 and the options bar from the bottom at -700.
		// The five buttons on the options bar sit 200 apart, from x -400 to 400.
		title.titleBar = Bar("TitleBar", t, new Vector3(0, 700, 0), UIBarSliderScript.ESide.Top);
		title.titleLogo = Widget<UI2DSprite>("TitleLogo", title.titleBar.transform, Vector3.zero, 800, 300);
		title.optionsBar = Bar("OptionsBar", t, new Vector3(0, -700, 0), UIBarSliderScript.ESide.Bottom);
		Transform o = title.optionsBar.transform;
		title.soundButton = Button("SoundButton", o, new Vector3(-400, 0, 0), "UI_button_sound_off", title, "OnSoundButton");
		title.googlePlayButton = Button("GooglePlayButton", o, new Vector3(-200, 0, 0), "UI_button_googleplay_in", title, "OnGooglePlayButton");
		title.rateButton = Button("RateButton", o, new Vector3(0, 0, 0), "UI_button_rate", title, "OnRatePress");
		title.leaderboardButton = Button("LeaderboardButton", o, new Vector3(200, 0, 0), "UI_button_leaderboard", title, "OnLeaderboardPress");
		title.facebookInviteButton = Button("FacebookInviteButton", o, new Vector3(400, 0, 0), "UI_button_facebook", title, "OnFacebookInvite");
		// The shop and more-games buttons are UI2DSprite widgets showing a Sprite asset rather
		// than an atlas sprite name. So they get a bare UIButton plus OnClick instead of the
		// Button helper.
		title.shopButton = Widget<UI2DSprite>("ShopButton", o, new Vector3(0, 200, 0), 200, 200);
		OnClick(title.shopButton.gameObject.AddComponent<UIButton>(), title, "OnOpenShopPress");
		title.shopButtonAlert = SpriteWidget("ShopButtonAlert", title.shopButton.transform, new Vector3(80, 80, 0), "UI_alert").gameObject;
		// This button sits in the title's options bar, but it is stored on and handled by the
		// controller, not the title panel.
		gc.dramemexButton = Widget<UI2DSprite>("DramemexButton", o, new Vector3(400, 200, 0), 200, 200);
		gc.dramemexButton.sprite2D = Sprite("UI_button_moregames");
		OnClick(gc.dramemexButton.gameObject.AddComponent<UIButton>(), gc, "OnDramemexButtonPress");
		// The start icon bar fades in place at the centre. The title keeps the start button's
		// object rather than its UIButton.
		title.startIconBar = Bar<UI2DSprite>("StartIconBar", t, Vector3.zero, UIBarSliderScript.ESide.Fade);
		title.startGameButton = Button("StartGameButton", title.startIconBar.transform, Vector3.zero, "UI_button_start", title, "StartGame").gameObject;
		title.christmasBar = Bar("ChristmasBar", t, new Vector3(0, 400, 0), UIBarSliderScript.ESide.Right);
		title.timeTillChristmasDisplay = SpriteWidget("TimeTillChristmas", title.christmasBar.transform, Vector3.zero, "UI_christmas").gameObject;
		// The countdown label starts with no text, and no field holds it.
		Label("TimeTillChristmasLabel", title.timeTillChristmasDisplay.transform, Vector3.zero, "");
		return title;
	}

	static ContinuePanelScript BuildContinuePanel(Transform ui)
	{
		ContinuePanelScript cont = Panel<ContinuePanelScript>("ContinuePanel", ui);
		// Everything on the continue panel sits on one bar that slides from the left.
		cont.continueBar = Bar("ContinueBar", cont.transform, Vector3.zero, UIBarSliderScript.ESide.Left);
		Transform b = cont.continueBar.transform;
		cont.titleText = Label("TitleText", b, new Vector3(0, 500, 0), "GREAT!");
		cont.subtitleText = Label("SubtitleText", b, new Vector3(0, 350, 0), "ADD TO YOUR SCORE?");
		cont.videoButton = Button("VideoButton", b, new Vector3(-250, 0, 0), "UI_button_watchvid", cont, "OnVideoPress").gameObject;
		cont.videoButtonIcon = SpriteWidget("VideoButtonIcon", cont.videoButton.transform, Vector3.zero, "UI_button_watchvid");
		cont.videoContinueText = Label("VideoContinueText", cont.videoButton.transform, new Vector3(0, -150, 0), "KEEP\nPLAYING");
		cont.tokenButton = Button("TokenButton", b, new Vector3(250, 0, 0), "UI_button_token", cont, "OnTokenPress").gameObject;
		// Starts at 20, the same as the config's defaultTokensForContinue.
		cont.tokenPriceLabel = Label("TokenPriceLabel", cont.tokenButton.transform, Vector3.zero, "20");
		cont.tokenContinueText = Label("TokenContinueText", cont.tokenButton.transform, new Vector3(0, -150, 0), "KEEP\nPLAYING");
		// The end-game button is kept in no field; only its click wiring matters.
		Button("EndGameButton", b, new Vector3(0, -400, 0), "UI_button_restart", cont, "OnEndGame");
		cont.startAgainText = Label("StartAgainText", b, new Vector3(0, -550, 0), "START\nAGAIN");
		return cont;
	}

	static ShopPanelScript BuildShopPanel(Transform ui)
	{
		ShopPanelScript shop = Panel<ShopPanelScript>("ShopPanel", ui);
		UIBarSliderScript bar = Bar("ShopBar", shop.transform, Vector3.zero, UIBarSliderScript.ESide.Right);
		// The single bar is both everything the panel slides and its whole open order.
		shop.allBars.Add(bar);
		shop.openOrder.Add(bar);

		// An entry: the item's button with its image, name, price, and the tick of an owned item.
		GameObject itemPrefab = Host.CreatePrefab("ShopItem");
		// The prefab's root is the entry's 1000 by 220 widget and its button. The image, name,
		// price and tick are children of that root.
		UIWidget entry = itemPrefab.AddComponent<UIWidget>();
		entry.width = 1000;
		entry.height = 220;
		itemPrefab.AddComponent<UIButton>();
		Widget<UI2DSprite>("Image", itemPrefab.transform, new Vector3(-350, 0, 0), 200, 200);
		Label("Name", itemPrefab.transform, Vector3.zero, "");
		Label("Price", itemPrefab.transform, new Vector3(350, 0, 0), "");
		SpriteWidget("Tick", itemPrefab.transform, new Vector3(350, 0, 0), "UI_tick");
		shop.itemPrefab = itemPrefab;
		// Entries hang from itemRoot, 600 up the bar. itemOffsetY is 250 downward against entries
		// 220 high, which is 30 more than an entry's height.
		shop.itemRoot = Make("ShopItems", bar.transform, new Vector3(0, 600, 0)).transform;
		shop.itemOffsetY = -250f;

		shop.videoButton = Button("ShopVideoButton", bar.transform, new Vector3(-300, -700, 0), "UI_button_watchvid", shop, "OnVideoPress").gameObject;
		Button("ExitShopButton", bar.transform, new Vector3(0, -700, 0), "UI_button_back", shop, "OnExitShopPress");
		return shop;
	}

	static DramemexGamesPanelScript BuildGamesPanel(Transform ui)
	{
		GameObject itemPrefab = Host.CreatePrefab("GameItem");
		// The prefab's own root sprite, 1000 by 240, is the banner its GameItemScript holds.
		UI2DSprite banner = itemPrefab.AddComponent<UI2DSprite>();
		banner.width = 1000;
		banner.height = 240;
		itemPrefab.AddComponent<UIButton>();
		GameItemScript item = itemPrefab.AddComponent<GameItemScript>();
		item.banner = banner;

		DramemexGamesPanelScript games = Panel<DramemexGamesPanelScript>("DramemexGamesPanel", ui);
		games.mainBar = Bar("MainBar", games.transform, Vector3.zero, UIBarSliderScript.ESide.Right);
		games.optionsBar = Bar("OptionsBar", games.transform, new Vector3(0, -800, 0), UIBarSliderScript.ESide.Bottom);
		GameObject scroll = Make("ScrollView", games.mainBar.transform, Vector3.zero);
		// NGUI scroll views clip and move through a UIPanel on their own object, so the panel is
		// added before the UIScrollView.
		scroll.AddComponent<UIPanel>();
		games.scrollView = scroll.AddComponent<UIScrollView>();
		games.gameItemPrefab = item;
		// 247 is 7 more than the 240 banner height, and it is positive where the shop's offset is
		// negative.
		games.itemOffsetY = 247f;
		Transform o = games.optionsBar.transform;
		Button("RestoreIAPButton", o, new Vector3(-300, 0, 0), "UI_button_restore", games, "OnRestoreIAPPress");
		Button("FacebookButton", o, new Vector3(-100, 0, 0), "UI_button_facebook", games, "OnFacebookPress");
		Button("TwitterButton", o, new Vector3(100, 0, 0), "UI_button_twitter", games, "OnTwitterPress");
		Button("ExitButton", o, new Vector3(300, 0, 0), "UI_button_back", games, "OnExitShopPress");
		return games;
	}

	static PanelScript BuildPausePanel(Transform ui, GameControllerScript gc)
	{
		PanelScript pause = Panel<PanelScript>("PausePanel", ui);
		// The pause panel is a plain PanelScript with one fading bar, listed in both bar lists.
		UIBarSliderScript bar = Bar("PauseBar", pause.transform, Vector3.zero, UIBarSliderScript.ESide.Fade);
		Label("PausedLabel", bar.transform, new Vector3(0, 300, 0), "PAUSED");
		// Resume and the global pause button both call the same OnPausePress on the controller.
		Button("ResumeButton", bar.transform, Vector3.zero, "UI_button_play", gc, "OnPausePress");
		Button("QuitButton", bar.transform, new Vector3(0, -300, 0), "UI_button_quit", gc, "OnQuitPress");
		pause.allBars.Add(bar);
		pause.openOrder.Add(bar);
		return pause;
	}

	static GlobalPanelScript BuildGlobalPanel(Transform ui, GameControllerScript gc)
	{
		GameObject obj = Make("GlobalPanel", ui, Vector3.zero);
		// This panel has its own UIPanel but no PanelScript, so it has no bars to slide.
		obj.AddComponent<UIPanel>();
		UIWidget area = Widget<UIWidget>("GlobalArea", obj.transform, Vector3.zero, 1080, 1920);
		GlobalPanelScript global = obj.AddComponent<GlobalPanelScript>();
		global.cursor = SpriteWidget("Cursor", area.transform, Vector3.zero, "UI_cursor").gameObject;
		global.tutorial = Widget<UI2DSprite>("Tutorial", area.transform, Vector3.zero, 1080, 1920);
		OnClick(global.tutorial.gameObject.AddComponent<UIButton>(), global, "OnTutorialPress");
		// The 1080 by 1920 area runs ±540 across and ±960 up. So (-440, 880) is 100 in from the
		// left edge and 80 below the top, and the tokens display at (380, 880) sits near the top
		// right.
		Button("PauseButton", area.transform, new Vector3(-440, 880, 0), "UI_button_pause", gc, "OnPausePress");

		// Tokens display: the count, and the "+n" popup that slides in beside it.
		UIWidget tokens = Widget<UIWidget>("TokensDisplay", area.transform, new Vector3(380, 880, 0), 300, 100);
		// The count shows in valueLabel beside the icon. A change shows on a fading bar 100 below,
		// with its two labels, for changeDisplayTime of one second.
		ValueAndChangeDisplayScript display = tokens.gameObject.AddComponent<ValueAndChangeDisplayScript>();
		display.valueObject = SpriteWidget("TokenIcon", tokens.transform, new Vector3(-100, 0, 0), "UI_token").gameObject;
		display.valueLabel = Label("TokensValue", tokens.transform, Vector3.zero, "0");
		display.changeObject = Bar("TokensChange", tokens.transform, new Vector3(0, -100, 0), UIBarSliderScript.ESide.Fade);
		display.changeLabel = Label("ChangeLabel", display.changeObject.transform, Vector3.zero, "");
		display.changeInfoLabel = Label("ChangeInfoLabel", display.changeObject.transform, new Vector3(0, -60, 0), "");
		display.changeDisplayTime = 1f;
		global.tokensDisplay = display;
		return global;
	}

	static void BuildAlertPanel(Transform ui)
	{
		GameObject obj = Make("AlertPanel", ui, Vector3.zero);
		obj.AddComponent<UIPanel>();
		AlertPanelScript alert = obj.AddComponent<AlertPanelScript>();
		alert.title = Label("Title", obj.transform, new Vector3(0, 300, 0), "");
		alert.description = Label("Description", obj.transform, Vector3.zero, "");
		// The tick and cross buttons sit 500 apart, 300 below the panel's centre, each with a text
		// label on it.
		alert.tickButton = Button("TickButton", obj.transform, new Vector3(-250, -300, 0), "UI_button_tick", alert, "OnTick").gameObject;
		alert.tickText = Label("TickText", alert.tickButton.transform, Vector3.zero, "Yes");
		alert.crossButton = Button("CrossButton", obj.transform, new Vector3(250, -300, 0), "UI_button_cross", alert, "OnCross").gameObject;
		alert.crossText = Label("CrossText", alert.crossButton.transform, Vector3.zero, "No");
		alert.fadeSpeed = 4f;
	}

	// ---------------------------------------------------------------- scene 2

	static void BuildGameScene()
	{
		// Main camera above the board, looking down on it.
		GameObject camObj = Make("Main Camera", null, new Vector3(0, 22, -2));
		// The MainCamera tag is what Camera.main finds.
		camObj.tag = "MainCamera";
		// Tilted 85 degrees down, the view's centre line drops 22 over about 1.9 forward (22 / tan
		// 85°). It meets the board's plane near z -0.1, close to the grid's centre.
		camObj.transform.rotation = Quaternion.Euler(85, 0, 0);
		Camera cam = camObj.AddComponent<Camera>();
		cam.fieldOfView = 60;
		camObj.AddComponent<AudioListener>();
		CameraScript gameCamera = camObj.AddComponent<CameraScript>();

		// Background model with one renderer per background material.
		Material[] backgroundMaterials = new Material[6];
		// The order of these names fixes each material's index: 0 to 2 are the Alone backgrounds,
		// 3 Surround, 4 Grid and 5 Wall. The floor model and GameSceneScript's material fields
		// read them by these indices.
		string[] backgroundNames = { "BackgroundAlone01", "BackgroundAlone02", "BackgroundAlone03", "BackgroundSurround", "BackgroundGrid", "BackgroundWall" };
		// The background model sits 1 below the grid's plane.
		GameObject background = Make("Background", null, new Vector3(0, -1, 0));
		for (int i = 0; i < backgroundMaterials.Length; ++i)
		{
			backgroundMaterials[i] = Mat(backgroundNames[i]);
			Model(backgroundNames[i] + "Model", background.transform, backgroundMaterials[i]);
		}

		// Grid: controller, layout, swipe input; its walls and floor.
		GameObject gridObj = Make("Grid", null, Vector3.zero);
		GridScript grid = gridObj.AddComponent<GridScript>();
		grid.cellSize = new Vector2(1, 1);
		// A board of 9 by 13 cells, each 1 by 1.
		grid.numCells = new IntVector2(9, 13);
		grid.gridHeight = 1;
		grid.touchLineOffset = 0.5f;
		grid.floor = Make("Floor", gridObj.transform, Vector3.zero);
		Box(grid.floor, Vector3.one, false);
		grid.ceiling = Make("Ceiling", gridObj.transform, Vector3.zero);
		Box(grid.ceiling, Vector3.one, false);
		grid.leftWall = Make("LeftWall", gridObj.transform, Vector3.zero);
		Box(grid.leftWall, Vector3.one, false);
		grid.rightWall = Make("RightWall", gridObj.transform, Vector3.zero);
		Box(grid.rightWall, Vector3.one, false);
		grid.topWall = Make("TopWall", gridObj.transform, Vector3.zero);
		Box(grid.topWall, Vector3.one, false);
		grid.bottomWall = Make("BottomWall", gridObj.transform, Vector3.zero);
		// Only the bottom wall is a trigger and carries BottomWallScript, so things overlap it
		// instead of bouncing off as they do off the other five.
		Box(grid.bottomWall, Vector3.one, true);
		grid.bottomWall.AddComponent<BottomWallScript>();
		// The floor model shares the BackgroundGrid material, index 4, with the background's grid
		// model.
		grid.floorModel = Model("FloorModel", gridObj.transform, backgroundMaterials[4]).gameObject;

		SwipeDetectionScript swipe = gridObj.AddComponent<SwipeDetectionScript>();
		swipe.detectOnRelease = false;
		swipe.mouseMoveForSwipe = 0.05f;
		swipe.normaliseDirection = false;
		// All four direction checks are off, while detection is continuous and cursor control is
		// on. The cursor's own display is off.
		swipe.detectLeft = false;
		swipe.detectRight = false;
		swipe.detectUp = false;
		swipe.detectDown = false;
		swipe.continuousDetection = true;
		swipe.enableCursorControl = true;
		swipe.cursorMode = SwipeDetectionScript.ECursor.Off;

		// Paddle in the centre cell, where balls launch from.
		GameObject paddleObj = Make("Paddle", gridObj.transform, Vector3.zero);
		Model("PaddleModel", paddleObj.transform, Mat("Paddle"));
		PaddleScript paddle = paddleObj.AddComponent<PaddleScript>();
		// The paddle's text sits 1 above it.
		paddle.textDisplay = Make("PaddleText", paddleObj.transform, new Vector3(0, 1, 0)).AddComponent<Text>();
		paddle.moveSpeed = 1f;
		GravitySourceScript paddleGravity = paddleObj.AddComponent<GravitySourceScript>();
		// The paddle's gravity source has strength 4 and range 3.
		SetGravity(paddleGravity, 4f, 3f);
		// The ants' rules steer and pull them back to the paddle: a trigger over its cell, floor to
		// ceiling, takes them in.
		Box(paddleObj, new Vector3(1, 2, 1), true);
		paddleObj.AddComponent<BottomWallScript>();

		// Launch arrow: the arrow itself and the trajectory past its maximum length.
		GameObject arrowObj = Make("LaunchArrow", gridObj.transform, Vector3.zero);
		LaunchArrowScript arrow = arrowObj.AddComponent<LaunchArrowScript>();
		// The arrow and the trajectory are separate child models, each with its own material.
		arrow.arrow = Model("Arrow", arrowObj.transform, Mat("Arrow")).gameObject;
		arrow.trajectory = Model("Trajectory", arrowObj.transform, Mat("Trajectory")).gameObject;
		// The paddle is in the middle with tiles coming from both ends: aim all round.
		arrow.maxLaunchAngle = 180;
		arrow.lengthSpeed = 15;
		// Quick enough that a flick's aim is reached before the release, even opposite the arrow.
		arrow.rotSpeed = 30;
		arrow.maxArrowLength = 5;

		// Title-screen ant: a spinning root with the ball under it.
		GameObject introRoot = Make("IntroBallRoot", gridObj.transform, new Vector3(0, 0, 0));
		RotateScript introRotate = introRoot.AddComponent<RotateScript>();
		// Turning at 60 degrees a second about Y, the root makes a full turn every 6 seconds.
		introRotate.rotateSpeed = new Vector3(0, 60, 0);
		// The ball sits 2 back from the spinning root, so it circles at radius 2. Its scale of 2,
		// set before BuildBall runs, makes its two model scales 2 and 1.2.
		GameObject introBall = Make("IntroBall", introRoot.transform, new Vector3(0, 0.5f, -2));
		introBall.transform.localScale = Vector3.one * 2f;
		BuildBall(introBall, "IntroBall");

		// Title-screen tiles hopping on and off.
		Vector3[] introTilePositions = { new Vector3(-3, 0.5f, 3), new Vector3(3, 0.5f, 3), new Vector3(-2, 0.5f, -4), new Vector3(2, 0.5f, -4) };
		Material introTileMat = Mat("IntroTile");
		for (int i = 0; i < introTilePositions.Length; ++i)
		{
			GameObject introTileObj = Make("IntroTile" + (i + 1), gridObj.transform, Vector3.zero);
			GameObject tileObj = Make("Tile", introTileObj.transform, introTilePositions[i]);
			// All four intro tiles share the one introTileMat.
			BuildTile(tileObj, GridEntityScript.EType.NormalTile, introTileMat, 1f);
			IntroTileControllerScript introTile = introTileObj.AddComponent<IntroTileControllerScript>();
			introTile.timeOnScreen = 2;
			introTile.timeOnScreenVariance = 1;
			// Off-screen times step by 0.5: 1, 1.5, 2 and 2.5 seconds for tiles 1 to 4, before
			// variance.
			introTile.timeOffScreen = 1 + i * 0.5f;
			introTile.timeOffScreenVariance = 0.5f;
			introTile.height = 2;
			introTile.jumpDist = 10;
			introTile.moveTime = 0.5f;
		}

		// Entity pools, one per GridEntityScript.EType in enum order, and the destruction effects.
		int typeCount = System.Enum.GetValues(typeof(GridEntityScript.EType)).Length;
		// pools[i] must hold type i. The cast assumes EType's values run from 0 to typeCount-1 in
		// declaration order, the order the per-type arrays below also follow.
		ObjectPoolScript[] pools = new ObjectPoolScript[typeCount];
		GameObject poolsObj = Make("Pools", null, Vector3.zero);
		for (int i = 0; i < typeCount; ++i)
		{
			GridEntityScript.EType type = (GridEntityScript.EType)i;
			// Each pool gets a freshly built prefab named after its type.
			pools[i] = Pool(poolsObj.transform, type.ToString() + "Pool", EntityPrefab(type), PoolSize(type));
		}
		// A separate pool of 30 destruction effects.
		ObjectPoolScript effectPool = Pool(poolsObj.transform, "DestructionEffectPool", EffectPrefab(), 30);

		// The grid controller, once everything it refers to is in place.
		GridControllerScript gridController = gridObj.AddComponent<GridControllerScript>();
		gridController.entityPools = pools;
		gridController.destructionEffectPool = effectPool;
		gridController.launchArrow = arrow;
		gridController.paddle = paddle;
		gridController.introBallRoot = introRoot;
		gridController.introBallSpeed = 2f;
		gridController.break100Sound = Clip("Break100");
		gridController.fireBallSound = Clip("FireBall");
		gridController.arrowLengthMultiplier = 20f;
		gridController.arrowMinLength = 5f;
		gridController.launchInterval = 0.1f;
		gridController.dropTime = 0.5f;
		// 1/30 is about 0.033 seconds, one frame at 30 frames a second.
		gridController.valueChangeDuration = 1f / 30f;
		gridController.startNumBalls = 1;
		gridController.startTileHealth = 1;
		gridController.maxActiveBalls = 50;
		gridController.rowsToClearOnContinue = 3;
		gridController.tokensFor100 = 20;
		// Per type, in EType order: Ball, Token, Normal, Spinner, Pyramid, Cylinder, Magnet, Fan,
		// Diamond, SeedBomb.
		gridController.entityTypeAvailableFrom = new int[] { 1, 2, 1, 8, 12, 16, 25, 30, 40, 20 };
		// Each per-type array has ten entries and must match typeCount and EType order. For
		// example, SpinnerTile at index 3 has entityTypeAvailableFrom 8 and a per-row max of 2
		// when easy and 3 when hard.
		gridController.easyEntityTypePerRowMin = new int[] { 1, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
		gridController.easyEntityTypePerRowMax = new int[] { 1, 1, 6, 2, 2, 2, 1, 1, 1, 1 };
		gridController.easyEntityTypeWeight = new float[] { 0f, 0.6f, 1f, 0.3f, 0.3f, 0.3f, 0.1f, 0.1f, 0.1f, 0.1f };
		// The entities-per-row weights have seven entries, and the spawn direction weights have
		// three. Each of the four sets sums to 1, for example 0.3 + 0.4 + 0.2 + 0.1 for easy
		// entity counts.
		gridController.easyNumberOfEntitiesPerRowWeights = new float[] { 0f, 0f, 0.3f, 0.4f, 0.2f, 0.1f, 0f };
		gridController.easySpawnDirectionWeights = new float[] { 0.4f, 0.4f, 0.2f };
		gridController.hardEntityTypePerRowMin = new int[] { 1, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
		gridController.hardEntityTypePerRowMax = new int[] { 1, 1, 6, 3, 3, 3, 2, 2, 2, 1 };
		gridController.hardEntityTypeWeight = new float[] { 0f, 0.1f, 1f, 0.5f, 0.5f, 0.5f, 0.2f, 0.2f, 0.3f, 0.15f };
		gridController.hardNumberOfEntitiesPerRowWeights = new float[] { 0f, 0f, 0.1f, 0.3f, 0.3f, 0.2f, 0.1f };
		gridController.hardSpawnDirectionWeights = new float[] { 0.3f, 0.3f, 0.4f };

		// The game scene's state machine.
		GameSceneScript gameScene = Make("GameScene", null, Vector3.zero).AddComponent<GameSceneScript>();
		gameScene.gridController = gridController;
		gameScene.gameOverSound = Clip("GameOver");
		// These read the background materials by the indices fixed by backgroundNames above.
		gameScene.backgroundAlone01Material = backgroundMaterials[0];
		gameScene.backgroundAlone02Material = backgroundMaterials[1];
		gameScene.backgroundAlone03Material = backgroundMaterials[2];
		gameScene.backgroundSurroundMaterial = backgroundMaterials[3];
		gameScene.backgroundGridMaterial = backgroundMaterials[4];
		gameScene.backgroundWallMaterial = backgroundMaterials[5];
		// Five textures per background part, for example Alone01_1 to Alone01_5.
		gameScene.alone01Textures = Textures("Alone01_", 5);
		gameScene.alone02Textures = Textures("Alone02_", 5);
		gameScene.alone03Textures = Textures("Alone03_", 5);
		gameScene.surroundTextures = Textures("Surround_", 5);
		gameScene.gridTextures = Textures("Grid_", 5);
		gameScene.wallTextures = Textures("Wall_", 5);
		gameScene.backgroundModel = background;
		gameScene.tutorialSprite = Sprite("Tutorial");
		gameScene.gameCamera = gameCamera;
		gameScene.scoreForHard = 100;
	}

	static int PoolSize(GridEntityScript.EType type)
	{
		// Balls and normal tiles get pools of 60, tokens 30, and every other type 15. The ball
		// pool's 60 is above maxActiveBalls of 50.
		switch (type)
		{
		case GridEntityScript.EType.Ball: return 60;
		case GridEntityScript.EType.Token: return 30;
		case GridEntityScript.EType.NormalTile: return 60;
		default: return 15;
		}
	}

	static ObjectPoolScript Pool(Transform parent, string name, GameObject prefab, int size)
	{
		// A pool is only its object under parent, with a prefab and a size.
		ObjectPoolScript pool = Make(name, parent, Vector3.zero).AddComponent<ObjectPoolScript>();
		pool.prefab = prefab;
		pool.size = size;
		return pool;
	}

	// ---------------------------------------------------------------- prefabs

	static GameObject EntityPrefab(GridEntityScript.EType type)
	{
		GameObject prefab = Host.CreatePrefab(type.ToString());
		switch (type)
		{
		case GridEntityScript.EType.Ball:
			// The scale is set before BuildBall, which reads localScale.x into the ball's scales.
			// A scale of 0.5 gives 0.5 for the ant and 0.3 for the seed.
			prefab.transform.localScale = Vector3.one * 0.5f;
			BuildBall(prefab, "Ball");
			break;
		case GridEntityScript.EType.Token:
			BuildToken(prefab);
			break;
		default:
			// Diamond tiles get healthMultiplier 2 and every other tile 1. Each type gets its own
			// new material named after it.
			BuildTile(prefab, type, Mat(type.ToString()), type == GridEntityScript.EType.DiamondTile ? 2f : 1f);
			break;
		}
		return prefab;
	}

	// A ball: the ant and seed models with their scales, trail, sphere collider and body.
	static void BuildBall(GameObject obj, string name)
	{
		obj.layer = LayerMask.NameToLayer("Ball");
		GameObject ant = Make("AntModel", obj.transform, Vector3.zero);
		Model("AntMesh", ant.transform, Mat(name + "Ant"));
		ant.AddComponent<Animator>();
		GameObject seed = Make("SeedModel", obj.transform, Vector3.zero);
		Model("SeedMesh", seed.transform, Mat(name + "Seed"));
		TrailRenderer trail = Make("Trail", obj.transform, Vector3.zero).AddComponent<TrailRenderer>();
		// The trail keeps 0.2 seconds of movement behind the ball.
		trail.time = 0.2f;
		SphereCollider sphere = obj.AddComponent<SphereCollider>();
		sphere.radius = 0.5f;
		Rigidbody body = obj.AddComponent<Rigidbody>();
		body.useGravity = true;
		// While isKinematic is true, Unity's physics moves nothing on the body, gravity included.
		// Rotation stays frozen either way.
		body.isKinematic = true;
		body.constraints = RigidbodyConstraints.FreezeRotation;
		obj.AddComponent<MovementScript>();
		GridEntityScript entity = obj.AddComponent<GridEntityScript>();
		entity.type = GridEntityScript.EType.Ball;
		entity.faceDirection = false;
		entity.jumpHeight = 1f;
		BallScript ball = obj.AddComponent<BallScript>();
		ball.type = BallScript.EBall.Ant;
		ball.ballPickupSound = Clip("BallPickup");
		ball.speed = 12f;
		ball.speedInAir = 12f;
		ball.axisCorrectionAngle = 1f;
		ball.maxAxisCollisions = 8;
		ball.downCorrection = 0.1f;
		// models and scales pair by index: the ant first, then the seed at 0.6 of the ant's scale.
		ball.models = new GameObject[] { ant, seed };
		ball.scales = new float[] { obj.transform.localScale.x, obj.transform.localScale.x * 0.6f };
		ball.seedLife = 2f;
		ball.maxTimeWithoutSpecialCollision = 3f;
	}

	// A collectible token: a trigger on the Pickup layer.
	static void BuildToken(GameObject obj)
	{
		obj.layer = LayerMask.NameToLayer("Pickup");
		Model("TokenMesh", obj.transform, Mat("Token"));
		SphereCollider sphere = obj.AddComponent<SphereCollider>();
		sphere.radius = 0.4f;
		// A trigger, so it reports overlaps with the ball without blocking it.
		sphere.isTrigger = true;
		obj.AddComponent<MovementScript>();
		GridEntityScript entity = obj.AddComponent<GridEntityScript>();
		entity.type = GridEntityScript.EType.Token;
		// The offset raises the token 0.5 above its cell, the same as tiles.
		entity.gridCellPositionOffset = new Vector3(0, 0.5f, 0);
		entity.jumpHeight = 1f;
		CollectibleTokenScript token = obj.AddComponent<CollectibleTokenScript>();
		token.collectSound = Clip("CollectToken");
	}

	// A numbered tile: its model and material, the number text, a box collider on the Tile layer.
	static void BuildTile(GameObject obj, GridEntityScript.EType type, Material material, float healthMultiplier)
	{
		obj.layer = LayerMask.NameToLayer("Tile");
		// The hit pulse TileScript plays: the model swells and settles, the number flashes.
		ScaleAnimatorScript pulse = Model("TileMesh", obj.transform, material).gameObject.AddComponent<ScaleAnimatorScript>();
		// The pulse takes 0.05 s to reach 1.2 times size and 0.1 s to return to 1, 0.15 s in all.
		// The flash takes 0.05 s to turn yellow and 0.15 s to return to white, 0.2 s in all.
		pulse.durations = new float[] { 0.05f, 0.1f };
		pulse.scales = new Vector3[] { Vector3.one * 1.2f, Vector3.one };
		Text text = Make("Text", obj.transform, new Vector3(0, 0.6f, 0)).AddComponent<Text>();
		text.text = "1";
		ColourAnimatorScript flash = text.gameObject.AddComponent<ColourAnimatorScript>();
		flash.durations = new float[] { 0.05f, 0.15f };
		flash.colours = new Color[] { new Color(1f, 0.9f, 0.2f), Color.white };
		// At 0.9 wide and deep in a 1 by 1 cell, a tile's collider leaves 0.1 between neighbouring
		// tiles.
		Box(obj, new Vector3(0.9f, 1f, 0.9f), false);
		if (type == GridEntityScript.EType.SpinnerTile)
		{
			// Spinner tiles alone get a body, one that physics moves but gravity does not.
			Rigidbody body = obj.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = false;
		}
		if (type == GridEntityScript.EType.MagnetTile)
		{
			// Magnet and fan sources share range 3 with opposite strengths, 10 and -10.
			SetGravity(obj.AddComponent<GravitySourceScript>(), 10f, 3f);
		}
		if (type == GridEntityScript.EType.FanTile)
		{
			SetGravity(obj.AddComponent<GravitySourceScript>(), -10f, 3f);
		}
		obj.AddComponent<MovementScript>();
		GridEntityScript entity = obj.AddComponent<GridEntityScript>();
		entity.type = type;
		entity.gridCellPositionOffset = new Vector3(0, 0.5f, 0);
		entity.faceDirection = false;
		entity.jumpHeight = 1f;
		TileScript tile = obj.AddComponent<TileScript>();
		tile.healthMultiplier = healthMultiplier;
		tile.impactSound = new AudioClip[] { Clip("TileImpact1"), Clip("TileImpact2") };
		tile.explodeSound = new AudioClip[] { Clip("TileExplode") };
		tile.minRotVelocity = 0.2f;
		tile.colourHard = new Color(0.9f, 0.2f, 0.2f);
		tile.colourEasy = new Color(0.3f, 0.8f, 0.3f);
		// Only pyramid tiles get randomAxis.
		tile.randomAxis = type == GridEntityScript.EType.PyramidTile;
		tile.supportHide = false;
		// materialToFade is the very Material the mesh renders with, so every tile built with that
		// material shares it.
		tile.materialToFade = material;
	}

	// The destruction effect, a one-shot on a model whose material takes the tile's colour.
	static GameObject EffectPrefab()
	{
		GameObject prefab = Host.CreatePrefab("DestructionEffect");
		Model("EffectMesh", prefab.transform, Mat("DestructionEffect"));
		OneShotEffectScript effect = prefab.AddComponent<OneShotEffectScript>();
		// The effect lasts 0.5 seconds.
		effect.time = 0.5f;
		return prefab;
	}

	static void SetGravity(GravitySourceScript source, float strength, float range)
	{
		// The sign of strength passes through unchanged; the fan tiles rely on this for their
		// negative value.
		source.strength = strength;
		source.range = range;
	}
}
