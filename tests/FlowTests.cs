using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Shared;

// The game flow through the objects example/Scenes.cs builds, pressed as their buttons are.
public class FlowTests
{
	static GameControllerScript gc { get { return GameControllerScript.instance; } }
	static GameSceneScript scene { get { return GameSceneScript.instance; } }
	static SaveDataScript save { get { return SaveDataScript.instance; } }
	static int price { get { return DramemexConfigControllerScript.instance.TokensForContinue(); } }

	// This game's entry in the remote config.
	static Dictionary<string, object> OwnProduct()
	{
		DramemexConfigControllerScript remote = DramemexConfigControllerScript.instance;
		return (Dictionary<string, object>)remote.GetAllProducts()[remote.appID];
	}

	[Fact]
	public void PlaysFromTitleThroughTokenContinueBackToTitleWithBestScore()
	{
		Boot();
		Assert.Equal(EGameState.Title, gc.GetState());
		save.SetActiveItem("shopitem3");
		Press("StartGameButton");
		Assert.Equal(GameSceneBaseScript.EState.Start, scene.GetState());
		Assert.Equal(GameSceneScript.EShopItem.Item3, scene.currentItem);
		Assert.True(gc.IsTutorialDisplayed());
		Host.RunSeconds(1);
		Assert.Equal(GameSceneBaseScript.EState.Start, scene.GetState());
		Assert.False(gc.IsGameInteractive());
		Press("Tutorial");
		Assert.True(RunUntil(() => scene.Score() > 0));
		Assert.True(gc.IsGameInteractive());
		Assert.NotEqual(GridControllerScript.EState.IntroIdle, scene.gridController.GetState());

		// A token pickup's award is saved (its display: ComponentTests).
		gc.AwardTokens(price, "BONUS", true);
		Host.RunFrame();
		Assert.Contains("Tokens\t" + price, System.IO.File.ReadAllText(Host.dataPath + "/playerprefs.txt"));

		Lose();
		Assert.Equal(EGameState.Continue, gc.GetState());
		Assert.True(GameObject.Find("TokenButton").activeSelf);
		Assert.Equal(price.ToString(), gc.continuePanel.tokenPriceLabel.text);
		Press("TokenButton");
		Assert.Equal(0, save.GetTokens());
		Assert.Equal(EGameState.Ingame, gc.GetState());
		Assert.True(gc.IsContinue());
		Assert.True(RunUntil(() => scene.GetState() == GameSceneBaseScript.EState.Normal));
		Assert.Equal("-" + price, gc.globalPanelScript.tokensDisplay.changeLabel.text);
		Assert.Equal(1f, Time.timeScale);

		int score = scene.Score();
		Assert.True(score > 0);
		Lose();
		Assert.Equal(EGameState.Title, gc.GetState());
		Assert.Equal(score, save.GetScore());
		Assert.True(RunUntil(() => scene.gridController.GetState() == GridControllerScript.EState.IntroIdle));
		Assert.Equal(GameSceneBaseScript.EState.Intro, scene.GetState());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void ContinueOfferedOncePerGameAndAgainAfterEachHundredthRow()
	{
		Boot();
		// Rows start at 99 from the next game on (the grid's reset at the title screen).
		scene.gridController.startTileHealth = 99;
		StartPlaying();
		Lose();
		Press("VideoButton");
		Assert.Equal(EGameState.Ingame, gc.GetState());
		Assert.True(RunUntil(() => scene.GetState() == GameSceneBaseScript.EState.Normal));
		Lose();
		Assert.True(TitleBack());

		StartPlaying();
		Lose();
		Assert.Equal(EGameState.Continue, gc.GetState());
		Press("VideoButton");
		Assert.True(RunUntil(() => scene.gridController.GetState() == GridControllerScript.EState.Launch && gc.IsGameInteractive()));
		// One round's swipe; the next row is the 100th, and the grid's rule gives the continue back.
		Assert.Equal(100, scene.gridController.newTileHealth);
		Host.SetMousePosition(new Vector3(540, 960, 0));
		Host.SetMouseButton(0, true);
		Host.RunFrame();
		for (int i = 1; i <= 10; i++)
		{
			Host.SetMousePosition(new Vector3(540 + 10 * i, 960 - 30 * i, 0));
			Host.RunFrame();
		}
		// The cursor shows where the touch started.
		Assert.True(gc.globalPanelScript.cursor.activeSelf);
		Vector3 start = gc.nguiCamera.ScreenToWorldPoint(new Vector3(540, 960, 0));
		Assert.True((gc.globalPanelScript.cursor.transform.position - start).magnitude < 0.01f);
		Host.SetMouseButton(0, false);
		Assert.True(RunUntil(() => scene.gridController.newTileHealth == 101, 30));
		Lose();
		Assert.Equal(EGameState.Continue, gc.GetState());
	}

	[Fact]
	public void TokenPriceAndShortBalanceSendsToShop()
	{
		Boot();
		gc.AwardTokens(price - 1, "", true);
		StartPlaying();
		Lose();
		Assert.Equal(EGameState.Continue, gc.GetState());
		Assert.False(gc.continuePanel.tokenButton.activeSelf);
		gc.continuePanel.OnTokenPress();
		Assert.Equal(EGameState.Shop, gc.GetState());
		Assert.Equal(price - 1, save.GetTokens());
		Assert.True(RunUntil(() => IsOpen(gc.shopPanel)));

		// Tokens bought in the shop, and back to the offer, which now takes them.
		gc.AwardTokens(1, "", true);
		Press("ExitShopButton");
		Assert.Equal(EGameState.Continue, gc.GetState());
		Assert.True(RunUntil(() => IsOpen(gc.continuePanel)));
		Assert.True(gc.continuePanel.tokenButton.activeSelf);
		Press("TokenButton");
		Assert.Equal(0, save.GetTokens());
		Assert.Equal(EGameState.Ingame, gc.GetState());
	}

	[Fact]
	public void NoAdsPlayersContinueWithoutVideoElseNoOfferWithoutOptions()
	{
		Boot(ads: AdControllerScript.EAdSystem.None);
		save.SetScore(1000);
		StartPlaying();
		Lose();
		Assert.True(TitleBack());
		Assert.Equal(1000, save.GetScore());

		save.SetNoAds(true);
		StartPlaying();
		Lose();
		Assert.Equal(EGameState.Continue, gc.GetState());
		Assert.True(gc.continuePanel.videoButton.activeSelf);
		Assert.Equal("UI_button_play", gc.continuePanel.videoButtonIcon.spriteName);
		Press("VideoButton");
		Assert.Equal(EGameState.Ingame, gc.GetState());
		Assert.True(gc.IsContinue());
	}

	[Fact]
	public void InterstitialOnceEveryAdIntervalGames()
	{
		Boot(ads: AdControllerScript.EAdSystem.Heyzap);
		int interval = DramemexConfigControllerScript.instance.AdInterval();
		for (int game = 1; game <= interval + 1; game++)
		{
			StartPlaying();
			Lose();
			if (gc.GetState() == EGameState.Continue)
			{
				Press("EndGameButton");
			}
			Assert.True(RunUntil(() => TitleBack() && !AdControllerScript.instance.IsDisplayingFullscreenAd()));
			Assert.Equal(game < interval ? 0 : 1, Heyzap.HZInterstitialAd.host.showCount);
		}
	}

	[Fact]
	public void PressesIgnoredWhilePanelNotOpen()
	{
		Boot();
		gc.AwardTokens(price, "", true);
		Press("StartGameButton");
		Assert.Equal(PanelScript.EState.Closing, gc.titlescreenPanel.GetPanelState());
		Press("ShopButton");
		Assert.Equal(EGameState.Ingame, gc.GetState());
		Press("Tutorial");
		Assert.True(RunUntil(() => scene.GetState() == GameSceneBaseScript.EState.Normal));

		scene.SetGameOver();
		Assert.True(RunUntil(() => gc.GetState() == EGameState.Continue));
		Assert.NotEqual(PanelScript.EState.Open, gc.continuePanel.GetPanelState());
		Press("TokenButton");
		Press("EndGameButton");
		Assert.Equal(price, save.GetTokens());
		Assert.Equal(EGameState.Continue, gc.GetState());
		Assert.True(RunUntil(() => IsOpen(gc.continuePanel)));
		Press("EndGameButton");
		Assert.Equal(EGameState.Title, gc.GetState());
		// The title's bars slide on in their order.
		Host.RunFrame();
		Assert.Equal(UIBarSliderScript.EState.MovingOnscreen, gc.titlescreenPanel.titleBar.GetState());
		Assert.Equal(UIBarSliderScript.EState.Offscreen, gc.titlescreenPanel.optionsBar.GetState());
		Press("ShopButton");
		Assert.Equal(EGameState.Title, gc.GetState());
	}

	// The title's more-games button, with the config's image, opens the other games over the
	// title and their exit brings it back; a press while the title is not open is ignored. Off in the
	// config, there is no button.
	[Fact]
	public void TitleMoreGamesButtonOpensTheOtherGames()
	{
		Boot();
		Assert.Equal("DramemexButton", gc.dramemexButton.sprite2D.name);
		Press("DramemexButton");
		Assert.Equal(EGameState.MoreGames, gc.GetState());
		Press("DramemexButton");
		Assert.True(RunUntil(() => IsOpen(gc.dramemexGamesPanel)));
		Assert.Equal(2, gc.dramemexGamesPanel.scrollView.GetComponentsInChildren<GameItemScript>().Length);
		Press("ExitButton");
		Assert.True(RunUntil(TitleBack));

		Boot(configure: c => c.enableDramemexButton = false);
		Assert.Null(GameObject.Find("DramemexButton"));
	}

	[Fact]
	public void StateStackAndPause()
	{
		Boot();
		gc.PushState(EGameState.Pause);
		gc.PopState();
		Assert.Equal(EGameState.Title, gc.GetState());
		Assert.True(IsOpen(gc.titlescreenPanel));

		StartPlaying();
		Press("PauseButton");
		Assert.True(gc.IsPaused());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(gc.IsGameInteractive());
		gc.SetTimeScale(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(RunUntil(() => IsOpen(gc.pausePanel)));
		Press("ResumeButton");
		Assert.Equal(EGameState.Ingame, gc.GetState());
		Assert.Equal(0.5f, Time.timeScale);
		gc.SetTimeScale(1);
		Assert.True(RunUntil(() => gc.pausePanel.GetPanelState() == PanelScript.EState.Closed));

		// Quit from the pause ends the game with no continue.
		Press("PauseButton");
		Press("QuitButton");
		Assert.True(RunUntil(TitleBack));

		ConfigCommonScript.instance.enablePauseFunction = false;
		StartPlaying();
		Press("PauseButton");
		Assert.False(gc.IsPaused());
		Assert.Equal(EGameState.Ingame, gc.GetState());
	}

	[Fact]
	public void TitleSoundButtonTogglesMusicAndEffects()
	{
		Boot();
		AudioSource music = MusicControllerScript.instance.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("IngameMusic", music.clip.name);
		Assert.Equal(0.5f, music.volume);
		Press("SoundButton");
		Assert.False(save.MusicEnabled());
		Assert.False(save.SFXEnabled());
		Assert.False(music.isPlaying);
		Host.RunFrame();
		Assert.Equal("UI_button_sound", gc.titlescreenPanel.soundButton.normalSprite);
		Press("SoundButton");
		Assert.True(save.MusicEnabled() && save.SFXEnabled() && music.isPlaying);
	}

	[Fact]
	public void TitleShopGooglePlayAndChristmasCountdown()
	{
		Boot();
		// The shop alert: only an affordable item not owned (the default item is had from the start).
		GameObject alert = gc.titlescreenPanel.shopButtonAlert;
		Assert.False(alert.activeSelf);
		gc.AwardTokens(100, "", true);
		Host.RunFrame();
		Assert.True(alert.activeSelf);
		save.SetShopPurchaseItem("shopitem2", true);
		Host.RunFrame();
		Assert.False(alert.activeSelf);

		Press("ShopButton");
		Assert.Equal(EGameState.Shop, gc.GetState());
		Assert.True(RunUntil(() => IsOpen(gc.shopPanel) && gc.titlescreenPanel.GetPanelState() == PanelScript.EState.Closed));
		Press("ExitShopButton");
		Assert.True(RunUntil(TitleBack));

		// Signed in: a sign-out not confirmed keeps it (the confirmed one: SocialTests).
		SocialControllerScript social = SocialControllerScript.instance;
		Assert.True(social.authenticated);
		Press("GooglePlayButton");
		Assert.True(RunUntil(() => AlertPanelScript.instance.state == AlertPanelScript.EState.On));
		Press("CrossButton");
		Assert.True(social.authenticated);
		Assert.True(RunUntil(() => AlertPanelScript.instance.state == AlertPanelScript.EState.Off));

		// The countdown shows where the remote config allows it, in its last 24 days.
		GameObject countdown = gc.titlescreenPanel.timeTillChristmasDisplay;
		Assert.False(countdown.activeSelf);
		OwnProduct()["christmascountdown"] = true;
		Host.RunFrame();
		DateTime now = DateTime.Now;
		DateTime christmas = new DateTime(now.Year, 12, 25);
		TimeSpan left = (now > christmas ? christmas.AddYears(1) : christmas) - now;
		Assert.Equal(left.Days < 24, countdown.activeSelf);
		Assert.StartsWith(left.Days + " days\n", countdown.GetComponentInChildren<UILabel>().text);
	}

	// A part of a shop entry (pressed by its item's id): "Name", "Price" or "Tick".
	static GameObject Entry(string itemID, string part)
	{
		return gc.shopPanel.itemRoot.Find(itemID).Find(part).gameObject;
	}

	static void OpenShop()
	{
		Press("ShopButton");
		Assert.True(RunUntil(() => IsOpen(gc.shopPanel)));
	}

	// Tokens picked up buy an item, which the next game starts with; a second owned item is
	// chosen; the video adds the config's 25 tokens; items, the choice and tokens are kept after a
	// restart.
	[Fact]
	public void TokensBuyAndChooseTheItemOfTheNextGame()
	{
		string data = BootTests.NewDataPath();
		Boot(dataPath: data);
		gc.AwardTokens(250, "", true);
		OpenShop();
		Assert.Equal(new[] { "shopitem1", "shopitem2", "shopitem3", "shopitem4", "shopitem5" }, gc.shopPanel.itemRoot.Cast<Transform>().Select(t => t.name));
		Assert.Equal("Ladybirds", Entry("shopitem2", "Name").GetComponent<UILabel>().text);
		Assert.Equal("100", Entry("shopitem2", "Price").GetComponent<UILabel>().text);

		Press("shopitem2");
		Assert.Equal(150, save.GetTokens());
		Assert.True(save.GetShopPurchaseItem("shopitem2"));
		Assert.False(Entry("shopitem2", "Price").activeSelf);
		Assert.True(Entry("shopitem2", "Tick").activeSelf);
		Host.RunFrame();
		Assert.Equal("-100", gc.globalPanelScript.tokensDisplay.changeLabel.text);
		Press("ShopVideoButton");
		Assert.Equal(175, save.GetTokens());
		Press("ExitShopButton");
		Assert.True(RunUntil(TitleBack));
		StartGame();
		Assert.Equal(GameSceneScript.EShopItem.Item2, GameSceneScript.instance.currentItem);
		Press("PauseButton");
		Press("QuitButton");
		Assert.True(RunUntil(TitleBack));

		OpenShop();
		Press("shopitem1");
		Assert.Equal("shopitem1", save.GetActiveItem());
		Press("shopitem2");
		Assert.Equal("shopitem2", save.GetActiveItem());
		Assert.Equal(175, save.GetTokens());
		Host.RunFrame();

		Boot(dataPath: data);
		Assert.Equal(175, save.GetTokens());
		Assert.True(save.GetShopPurchaseItem("shopitem2"));
		Assert.Equal("shopitem2", save.GetActiveItem());
		Assert.Empty(Host.exceptions);
	}

	// The default item is owned from the start; an item the tokens do not cover is refused;
	// presses count only while the shop is open; ticks follow the active item, or every owned item
	// with tickAllUnlockedItems, as the shop opens; no video ready, no video button.
	[Fact]
	public void DefaultItemOwnedAndWhatTokensDoNotCoverRefused()
	{
		Boot();
		gc.AwardTokens(150, "", true);
		Press("ShopButton");
		Press("shopitem2");
		Assert.Equal(150, save.GetTokens());
		Assert.True(RunUntil(() => IsOpen(gc.shopPanel)));
		Assert.False(Entry("shopitem1", "Price").activeSelf);
		Assert.True(Entry("shopitem1", "Tick").activeSelf);

		Press("shopitem3");
		Assert.Equal(150, save.GetTokens());
		Assert.False(save.GetShopPurchaseItem("shopitem3"));
		Assert.Equal("shopitem1", save.GetActiveItem());
		Assert.True(Entry("shopitem3", "Price").activeSelf);

		Press("shopitem2");
		Assert.False(Entry("shopitem1", "Tick").activeSelf);
		ConfigCommonScript.instance.tickAllUnlockedItems = true;
		Press("ExitShopButton");
		Assert.True(RunUntil(TitleBack));
		OpenShop();
		Assert.True(Entry("shopitem1", "Tick").activeSelf && Entry("shopitem2", "Tick").activeSelf);
		Assert.False(Entry("shopitem3", "Tick").activeSelf);

		Boot(ads: AdControllerScript.EAdSystem.None);
		OpenShop();
		Assert.Null(GameObject.Find("ShopVideoButton"));
	}
}
