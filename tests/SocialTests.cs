/*
 * Exercises the game's social features end to end as xunit facts. Each test boots the game with
 * Boot, acts through title-screen buttons or singleton methods, and then checks the host-side
 * state of PlayGameServices, FlurryAnalytics, BillingService and the Android call log for what
 * reached them. Game time moves only through Host.RunFrame and its relatives, so any action that
 * completes over frames needs one before its assertions. The score-posting tests start a
 * LocalServer, boot with a config aimed at it, and read back the form posts it received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Billing;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shared;
using Ach = SocialControllerScript.EAchievement;

// Google Play, cloud save, score posting, links and services, driven through the start's objects.
public class SocialTests
{
	/// <summary>
	/// Leaderboard id and snapshot name the tests look up in the host dictionaries; Cloud() reads
	/// the snapshot stored under this name.
	/// </summary>
	const string board = "CgkIleaderboard", snapshot = "cloudsyncdata";

	/// <summary>
	/// Read anew on every use, so that after a second Boot in the same test these name the new
	/// boot's objects.
	/// </summary>
	static SocialControllerScript Social => SocialControllerScript.instance;
	static SaveDataScript Save => SaveDataScript.instance;
	static TitlescreenPanelScript Title => GameControllerScript.instance.titlescreenPanel;

	static void Click(Component button)
	{
		// Delivered as a message, the way a UI press arrives; the frame that follows gives
		// handlers that finish in Update or coroutines a turn.
		button.gameObject.SendMessage("OnClick");
		Host.RunFrame();
	}

	// Signs out through the title's Google Play button and the alert's confirm button.
	static void SignOutByButton()
	{
		Click(Title.googlePlayButton);
		// The pauses let the confirm alert open before its tick button is pressed, and then let
		// the sign-out finish.
		Host.RunSeconds(0.5f);
		Click(AlertPanelScript.instance.tickButton.transform);
		Host.RunSeconds(0.5f);
	}

	/// <summary>
	/// Decodes the snapshot bytes as UTF-8 JSON text; it throws if no snapshot of that name exists
	/// yet.
	/// </summary>
	static string Cloud() { return System.Text.Encoding.UTF8.GetString(PlayGameServices.hostSnapshots[snapshot].snapshotData); }

	[Fact]
	public void SignInTurnsOnSilentSignInAtNextStart_SignOutTurnsItOff()
	{
		// One data path across three boots, so the saved auto sign-in flag carries from each boot
		// to the next.
		string path = BootTests.NewDataPath();
		Boot(dataPath: path);
		Assert.True(Social.authenticated); // auto sign-in is on until the player signs out
		SignOutByButton();
		Assert.False(Social.authenticated);
		Assert.False(Save.AutoSignInGooglePlay());
		Assert.Equal("UI_button_googleplay_in", Title.googlePlayButton.normalSprite);

		Boot(dataPath: path);
		// After a manual sign-out, the next boot makes no silent sign-in attempt at all.
		Assert.Equal(0, PlayGameServices.hostSignInAttempts);
		Click(Title.googlePlayButton);
		Assert.True(Social.authenticated && PlayGameServices.hostSignedIn && Save.AutoSignInGooglePlay());
		Assert.Equal("UI_button_googleplay_out", Title.googlePlayButton.normalSprite);

		Boot(dataPath: path);
		// A manual sign-in turns the flag back on, so the following boot makes exactly one silent
		// attempt.
		Assert.Equal(1, PlayGameServices.hostSignInAttempts);
		Assert.True(Social.authenticated);
		Assert.Null(GameObject.Find("SkillzDelegate")); // skillz mode None: no delegate
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void FailedSignInAfterButtonShowsAlert()
	{
		Boot();
		// Signed out first so that the button attempts a sign-in, which the next line makes fail.
		Social.GooglePlaySignOut();
		PlayGameServices.hostSignInFails = true;
		Click(Title.googlePlayButton);
		Assert.False(Social.authenticated);
		Assert.NotEqual(AlertPanelScript.EState.Off, AlertPanelScript.instance.state);
		Assert.Equal("Could not sign-in to Google Play services, please try again later!", AlertPanelScript.instance.description.text);
	}

	[Fact]
	public void SignInPushesQueuedAchievementsLoadsCloudAndSubmitsBetterLocalBest()
	{
		Boot();
		// Setup: signed out, so the achievement is only queued; the local best of 700 beats both
		// the leaderboard's 300 and the cloud's 500, and only the cloud holds shopitem3.
		Social.GooglePlaySignOut();
		Social.SubmitAchievement(Ach.EAchievement2);
		Assert.True(Save.IsAchievementQueued(Ach.EAchievement2));
		Save.SetScore(700);
		PlayGameServices.hostLeaderboards[board] = 300;
		PlayGameServices.hostSetSnapshot(snapshot, "{\"Score\":500,\"ShopItemshopitem3\":1}");

		Click(Title.googlePlayButton);
		// Sign-in pushes the queued achievement and clears it from the queue.
		Assert.Contains("CgkIach2", PlayGameServices.hostAchievements);
		Assert.False(Save.IsAchievementQueued(Ach.EAchievement2));
		Assert.True(Save.GetShopPurchaseItem("shopitem3"));
		// The merge takes cloud values only where they are higher: shopitem3 arrives, while the
		// local 700 stays over the cloud's 500.
		Assert.Equal(700, Save.GetScore());
		Assert.Equal(700, PlayGameServices.hostLeaderboards[board]);

		// An empty leaderboard takes the local best too.
		Social.GooglePlaySignOut();
		PlayGameServices.hostLeaderboards.Clear();
		Social.GooglePlaySignIn();
		Assert.Equal(700, PlayGameServices.hostLeaderboards[board]);
	}

	[Fact]
	public void AchievementScoreBoardsAndSaveReachTheService()
	{
		Boot();
		// While signed in, an achievement goes straight to the service and is never queued.
		Social.SubmitAchievement(Ach.EAchievement1);
		Assert.Contains("CgkIach1", PlayGameServices.hostAchievements);
		Assert.False(Save.IsAchievementQueued(Ach.EAchievement1));

		Social.SubmitBestScore(1234);
		// The frame lets the save and cloud write that follow the score submission finish.
		Host.RunFrame();
		Assert.Equal(1234, PlayGameServices.hostLeaderboards[board]);
		Assert.Equal(1234, Save.GetScore());
		Assert.Contains("Score Value=1234", FlurryAnalytics.hostEvents);
		Assert.Contains("\"Score\":1234", Cloud()); // Save wrote the cloud snapshot

		Click(Title.leaderboardButton);
		Social.OpenAchievements();
		// Screens are recorded in the order they were opened.
		Assert.Equal(new[] { "leaderboard:" + board, "achievements" }, PlayGameServices.hostShown);
	}

	[Fact]
	public void CloudMergeKeepsHigherValuePerKeyAndSkipsStaleSnapshot()
	{
		Boot();
		// Local has score 400 and shopitem2; the cloud has score 300 and shopitem4. s is kept for
		// its timestamp.
		Save.SetScore(400);
		Save.SetShopPurchaseItem("shopitem2", true);
		GPGSnapshot s = PlayGameServices.hostSetSnapshot(snapshot, "{\"Score\":300,\"ShopItemshopitem4\":1}");
		Save.LoadCloudData();
		Assert.Equal(400, Save.GetScore()); // local higher stays
		Assert.True(Save.GetShopPurchaseItem("shopitem4")); // cloud higher wins
		// Save pushes the merged data to the cloud snapshot, which becomes visible after a frame.
		Save.Save();
		Host.RunFrame();
		Assert.Contains("\"Score\":400", Cloud()); // the merged values go back up
		Assert.Contains("\"ShopItemshopitem2\":1", Cloud());

		// A snapshot no newer than the last one applied is skipped.
		PlayGameServices.hostSetSnapshot(snapshot, "{\"Score\":9000}").metadata.lastModifiedTimestamp = s.metadata.lastModifiedTimestamp;
		Save.LoadCloudData();
		Assert.Equal(400, Save.GetScore());
		PlayGameServices.hostSetSnapshot(snapshot, "{\"Score\":9000}");
		Save.LoadCloudData();
		Assert.Equal(9000, Save.GetScore());
	}

	// The analytics session starts with the config's Android key, its debug key in a debug
	// build (the stand-in's default).
	[Fact]
	public void AnalyticsSessionStartsWithTheConfigsAndroidKey()
	{
		Boot();
		Assert.Equal("ANDROIDFLURRYKEYDEBUG", FlurryAnalytics.hostSessionKey);
		// A newly added controller starts the session again, this time with the release key.
		Host.isDebugBuild = false;
		ConfigCommonScript.instance.gameObject.AddComponent<FlurryControllerScript>();
		Assert.Equal("ANDROIDFLURRYKEY", FlurryAnalytics.hostSessionKey);
	}

	[Fact]
	public void ShareAndLinksOpenThroughTheDevice()
	{
		Boot();
		// Cleared so that the final event check holds only this test's events.
		FlurryAnalytics.hostEvents.Clear();
		Social.Share(1500);
		string intent = "android.content.Intent.", store = "https://play.google.com/store/apps/details?id=com.example.thisgame";
		// Sharing is built from Android intent calls, and startActivity must be the last of them.
		Assert.Contains(intent + "setAction(\"" + intent + "ACTION_SEND\")", Host.androidCalls);
		Assert.Contains(intent + "putExtra(\"" + intent + "EXTRA_TEXT\", \"I scored 1500 in Ants! Can you beat me? " + store + "\")", Host.androidCalls);
		Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", Host.androidCalls[^1]);

		Click(Title.rateButton);
		Social.OpenDramemexGames();
		Assert.True(FacebookControllerScript.instance.IsInitialised());
		Title.OnFacebookInvite(); // its button shows in Skillz mode only
		// The rate, more-games and invite actions each open exactly one URL, in call order.
		Assert.Equal(new[] { "market://details?id=com.example.thisgame", "market://search?q=pub:Dramemex Ltd", "https://fb.me/100000000000003" }, Host.openedURLs);
		Host.openedURLs.Clear();

		// More games panel: Facebook, and Twitter's app link then its web link when the app did not pause.
		GameControllerScript.instance.PushState(EGameState.MoreGames);
		// Two seconds let the more-games panel come up before its buttons are used.
		Host.RunSeconds(2f);
		DramemexGamesPanelScript games = DramemexGamesPanelScript.instance;
		string app = "twitter:///user?screen_name=dramemex";
		games.OnFacebookPress();
		games.OnTwitterPress();
		games.OnFacebookPress(); // ignored while Twitter is launching
		// The Twitter app link opens at once; after about a second with no application pause, the
		// web link follows.
		Host.RunSeconds(1.1f);
		Assert.Equal(new[] { "https://www.facebook.com/100000000000001", app, "https://www.twitter.com/dramemex" }, Host.openedURLs);
		Host.openedURLs.Clear();
		games.OnTwitterPress();
		Host.RunFrame();
		// A pause after the app link counts as the app having opened, so the web link is skipped.
		Host.SendApplicationPause(true);
		Host.RunSeconds(1.1f);
		Assert.Equal(new[] { app }, Host.openedURLs);
		// Events starting with "Clicked" are excluded. TwitterLink appears once per Twitter press,
		// and the ignored Facebook press logs nothing.
		Assert.Equal(new[] { "Share", "RateApp", "MoreGamesLink", "FacebookInvite", "FacebookLink", "TwitterLink", "TwitterLink" }, FlurryAnalytics.hostEvents.FindAll(e => !e.StartsWith("Clicked")));
	}

	[Fact]
	public void RestorePurchasesSetsFlagsOnceAndOnlyWhenPaid()
	{
		// Purchase state is static, so it is reset before the test and again in finally.
		BillingService.hostReset();
		try
		{
			Boot();
			GameControllerScript.instance.PushState(EGameState.MoreGames);
			Host.RunSeconds(2f);
			DramemexGamesPanelScript games = DramemexGamesPanelScript.instance;
			// With nothing purchased, a restore grants nothing.
			games.OnRestoreIAPPress();
			Assert.False(Save.GetNoAds() || Save.GetIAPPurchaseItem("1"));
			Assert.Equal(0, Save.GetTokens());

			BillingService.hostSetPurchased("com.example.thisgame.noads", true);
			BillingService.hostSetPurchased("com.example.thisgame.tokens200", true);
			games.OnRestoreIAPPress();
			// A second restore of the same products adds no further tokens: the total stays 200,
			// not 400.
			games.OnRestoreIAPPress(); // restored products are not paid twice
			Assert.True(Save.GetNoAds() && Save.GetIAPPurchaseItem("1"));
			Assert.Equal(200, Save.GetTokens());
		}
		finally { BillingService.hostReset(); }
	}

	[Fact]
	public void SkillzExclusiveLaunchesThroughDelegateAndHidesTitleButtons()
	{
		// Exclusive applies only to this Boot; finally restores None even if Boot throws, so later
		// tests boot normally.
		Game.skillzSupport = ConfigCommonScript.ESkillzSupport.Exclusive;
		try { Boot(); }
		finally { Game.skillzSupport = ConfigCommonScript.ESkillzSupport.None; }
		SkillzSDK.SkillzDelegateInit init = GameObject.Find("SkillzDelegate").GetComponent<SkillzSDK.SkillzDelegateInit>();
		Assert.Equal(1234, init.GameID);
		Assert.Equal(1234, SkillzSDK.Api.GameID);
		Assert.Same(init.GetComponent<SkillzWrapperScript>(), SkillzWrapperScript.instance);
		// In exclusive mode the title hides the Google Play, leaderboard and shop buttons and
		// keeps only start.
		Assert.False(Title.googlePlayButton.gameObject.activeSelf || Title.leaderboardButton.gameObject.activeSelf || Title.shopButton.gameObject.activeSelf);
		Assert.True(Title.startGameButton.activeSelf);

		// Start goes through the wrapper, which marks the match active and enters the game.
		Click(Title.startGameButton.transform);
		Assert.True(SkillzWrapperScript.instance.skillzActive);
		Assert.Equal(EGameState.Ingame, GameControllerScript.instance.GetState());
		Assert.False(Title.startGameButton.activeSelf);

		GameControllerScript.instance.EndGame();
		// After two frames the match has ended, exactly one score has been reported, and start
		// shows again.
		Host.RunFrames(2);
		Assert.False(SkillzWrapperScript.instance.skillzActive);
		Assert.Single(SkillzSDK.Api.hostReportedScores);
		Assert.True(Title.startGameButton.activeSelf);
	}

	[Fact]
	public void SettingsAndProgressPersist_WipeAndResetClearThem()
	{
		string path = BootTests.NewDataPath();
		Boot(dataPath: path);
		// One press of the sound button turns both music and effects off, and that setting
		// persists across a boot.
		Click(Title.soundButton);
		Save.SetTokens(30);
		Social.SubmitBestScore(55);
		Host.RunFrame();
		Boot(dataPath: path);
		Assert.False(Save.MusicEnabled() || Save.SFXEnabled());
		Assert.Equal(30, Save.GetTokens());
		Assert.Equal(55, Save.GetScore());

		// The reset restores defaults and empties the cloud copy as well.
		Save.ResetSaveProgress();
		Assert.True(Save.MusicEnabled());
		Assert.Equal(0, Save.GetScore() + Save.GetTokens());
		Assert.Equal("{}", Cloud()); // the cloud copy is emptied too

		Save.SetScore(66);
		// With WipeSave set, the next boot starts from empty progress, so neither 66 nor the
		// earlier 55 survives.
		PlayerPrefs.SetInt("WipeSave", 1);
		Boot(dataPath: path);
		Assert.Equal(0, Save.GetScore());
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void LoadLevelNumberKeepsOneLevelLoaded()
	{
		Boot();
		Save.LoadLevelNumber(0);
		Host.RunFrames(3);
		// Loading another level replaces the loaded one rather than adding a second GameScene.
		Save.LoadLevelNumber(7); // past the last level: level 0
		Host.RunFrames(3);
		Assert.Equal(1, GameScenes());
		Save.UnloadLevelNumber(0);
		Host.RunFrames(3);
		Assert.Equal(0, GameScenes());
	}

	static int GameScenes()
	{
		int n = 0;
		// Counts loaded scenes named GameScene; other scenes are ignored.
		for (int i = 0; i < SceneManager.sceneCount; ++i) n += SceneManager.GetSceneAt(i).name == "GameScene" ? 1 : 0;
		return n;
	}

	// ---------------------------------------------------------------- score posting

	static WebBehaviourScript Web => Social.GetComponent<WebBehaviourScript>();

	// n posts arrived at the server and none is in flight.
	static void Expect(LocalServer server, int n)
	{
		Assert.False(Web.posting);
		Assert.Equal(n, server.Requests().Count);
	}

	// Runs frames until n posts arrived and the last one's answer was handled.
	static void Wait(LocalServer server, int n)
	{
		// One frame after the condition holds lets the answer of the last post be handled.
		RunUntil(() => server.Requests().Count >= n && !Web.posting, 10, true);
		Host.RunFrame();
	}

	// The fields of the i-th post.
	static Dictionary<string, string> Fields(LocalServer server, int i)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		// A pair without '=' throws; a repeated key keeps its last value.
		foreach (string pair in server.Requests()[i].body.Split('&')) d[WebUtility.UrlDecode(pair.Split('=')[0])] = WebUtility.UrlDecode(pair.Split('=')[1]);
		return d;
	}

	// Boots with a config copy whose influence URL is the test's server (ids dropped when !ids).
	static void BootServed(string dataPath, LocalServer server, bool ids = true)
	{
		// The bundled config's fixed local URL is swapped for this server's URL. The network-id
		// removal matches the file's exact text.
		string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config", "dramemexconfig.json")).Replace("http://127.0.0.1:8765/", server.url);
		Boot(ServeConfig(ids ? json : json.Replace("\"influencenetworkid\": \"1\",", "")), dataPath: dataPath);
		// Five frames allow the config to load before the check that it is in date.
		Host.RunFrames(5);
		Assert.True(DramemexConfigControllerScript.instance.IsConfigFileInDate());
	}

	[Fact]
	public void SubmitLatestScoreQueuesOnDiskAndPostsToInfluenceUrl()
	{
		using (LocalServer server = new LocalServer())
		{
			// File holding the on-disk queue of scores waiting to be posted.
			string path = BootTests.NewDataPath(), file = Path.Combine(path, "scoresforpostingv2.dat");
			BootServed(path, server);
			Social.SubmitLatestScore(321, true);
			// The score is written to disk before any post is sent.
			Assert.True(File.Exists(file));
			Wait(server, 1);
			Dictionary<string, string> f = Fields(server, 0);
			Assert.Equal("1", f["network_id"]);
			Assert.Equal("1", f["offer_id"]);
			Assert.Equal(Host.advertisingId, f["google_aid"]);
			Assert.Equal("321", f["score"]);
			Assert.Equal("1", f["scoreinfo"]);
			DateTime local = DateTime.ParseExact(f["completed_local"], "yyyy-MM-dd HH:mm:ss", null);
			// completed is the UTC form of completed_local. For example, 12:00:00 local at UTC+1
			// gives 11:00:00.
			Assert.Equal(local.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"), f["completed"]);
			Host.RunFrames(30);
			Expect(server, 1); // posted once, then removed
			Host.SendApplicationPause(true);
			// The queue is written when the application pauses; with nothing left to post, the
			// file is removed.
			Assert.False(File.Exists(file));
		}
	}

	[Fact]
	public void PostQueueWaitsOutFailuresSurvivesRestartAndNeedsIds()
	{
		using (LocalServer server = new LocalServer())
		{
			string path = BootTests.NewDataPath();
			// A 500 status makes every post fail.
			server.status = 500;
			BootServed(path, server);
			Social.SubmitLatestScore(10, false);
			Wait(server, 1);
			Social.SubmitLatestScore(20, false);
			Host.frameTime = 0.5f;
			// Half-second frames with timeScale 0 show that the cool-off counts unscaled time.
			Time.timeScale = 0f; // the cool-off counts unscaled time
			Host.RunSeconds(59f);
			// The cool-off is 60 s: nothing more is sent at 59 s, and the second post goes out
			// after 61 s.
			Expect(server, 1); // cooling off for 60 s after the failure
			Host.RunSeconds(2f);
			Wait(server, 2);
			// The retry resends the failed oldest score, 10, while 20 waits behind it.
			Assert.Equal("10", Fields(server, 1)["score"]); // the oldest again

			// In a game nothing is posted and the cool-off waits.
			GameControllerScript.instance.PushState(EGameState.Ingame);
			// In a game the timer does not run, so after popping the state it still takes a
			// further 59 s plus 2 s to post.
			Host.RunSeconds(61f);
			Expect(server, 2);
			GameControllerScript.instance.PopState();
			Host.RunSeconds(59f);
			Expect(server, 2);
			Host.RunSeconds(2f);
			Wait(server, 3);

			// Restart: the queue comes back from disk and posts oldest first.
			server.status = 200;
			BootServed(path, server);
			// After the restart, both queued scores are sent from disk, 10 before 20, as posts
			// four and five.
			Wait(server, 5);
			Assert.Equal(new[] { "10", "20" }, new[] { Fields(server, 3)["score"], Fields(server, 4)["score"] });
			Host.RunFrames(30);
			Expect(server, 5);

			// A config without a network id queues nothing.
			string other = BootTests.NewDataPath();
			// Without influencenetworkid nothing is queued, so no queue file is ever created.
			BootServed(other, server, false);
			Social.SubmitLatestScore(30, false);
			Assert.False(File.Exists(Path.Combine(other, "scoresforpostingv2.dat")));
		}
	}
}
