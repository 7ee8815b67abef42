using System;
using Billing;
using Heyzap;
using UnityEngine;
using Xunit;
using static Shared;
using Sys = AdControllerScript.EAdSystem;

// Ads and rewarded videos through AdControllerScript, ReceptivControllerScript and the ad stand-ins,
// booted as the start boots (the config's video reward is 25, the ad interval 3).
public class AdTests : IDisposable
{
	AdControllerScript ad;
	int tokens0;

	public void Dispose()
	{
		BillingService.hostReset();
	}

	// Boots with this ad system (and, when given, a config of this game's entry alone), then lets the
	// first ads load.
	void Boot(Sys sys, string product = null, string dataPath = null)
	{
		Shared.Boot(product == null ? null : ServeConfig("{\"products\":{\"thisgame\":{" + product + "}}}"), sys, dataPath);
		Host.RunSeconds(1);
		ad = AdControllerScript.instance;
		tokens0 = Tokens();
	}

	static int Tokens() { return SaveDataScript.instance.GetTokens(); }
	static ContinuePanelScript Panel() { return GameControllerScript.instance.continuePanel; }

	// A game started from the title screen and lost (a tile reached the paddle).
	static void LoseAGame()
	{
		StartPlaying();
		Lose();
	}

	// A game lost and ended from the continue offer, back to the title screen.
	static void EndAGame()
	{
		LoseAGame();
		if (IsOpen(Panel()))
		{
			Press("EndGameButton");
		}
		Assert.True(RunUntil(TitleBack));
	}

	static void Continued()
	{
		Assert.Equal(EGameState.Ingame, GameControllerScript.instance.GetState());
		Assert.True(GameControllerScript.instance.IsContinue());
	}

	// None: no video (a lost game then ends: FlowTests). Editor: videos reward at once, no interstitials
	// (its continue by video: FlowTests).
	[Fact]
	public void NoneHasNoVideosAndEditorVideosRewardAtOnce()
	{
		Boot(Sys.None);
		Assert.False(ad.VideoAdReady());
		Assert.False(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.Equal(tokens0, Tokens());

		Boot(Sys.Editor);
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.Equal(tokens0 + 25, Tokens());
		Assert.False(ad.DisplayInterstitialAd()); // the editor suspends advertising
		Assert.Empty(Host.exceptions);
	}

	// Receptiv first while it has an ad, its reward held until its ad closes; then Heyzap's own video.
	[Fact]
	public void HeyzapVideosPayWhenTheAdCloses()
	{
		Boot(Sys.Heyzap);
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.Equal(1, MediabrixPlugin.host.showCount);
		Assert.True(ad.IsDisplayingFullscreenAd() && AudioListener.pause);
		Host.RunSeconds(1.7f); // the reward is confirmed at 1.5 s, the ad closes at 2 s
		Assert.Equal(tokens0, Tokens());
		Host.RunSeconds(0.4f);
		Assert.Equal(tokens0 + 25, Tokens());
		Assert.False(ad.IsDisplayingFullscreenAd() || AudioListener.pause);

		Assert.False(ReceptivControllerScript.instance.IsAvailable()); // its next ad is still loading
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.Equal(1, HZIncentivizedAd.host.showCount);
		Assert.True(AudioListener.pause);
		Host.RunSeconds(2.1f);
		Assert.Equal(tokens0 + 50, Tokens());
		Assert.False(AudioListener.pause);

		LoseAGame();
		Press("VideoButton");
		Assert.Equal(EGameState.Continue, GameControllerScript.instance.GetState());
		Host.RunSeconds(2.1f);
		Continued();
		Assert.Empty(Host.exceptions);
	}

	[Fact]
	public void AppLovinVideosAndInterstitials()
	{
		Boot(Sys.AppLovinExclusive);
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.True(AudioListener.pause);
		Host.RunSeconds(2.1f);
		Assert.Equal(tokens0 + 25, Tokens());
		Assert.False(AudioListener.pause);

		Assert.True(ad.DisplayInterstitialAd());
		Assert.True(ad.IsDisplayingFullscreenAd() && AudioListener.pause);
		Host.RunSeconds(2.1f);
		Assert.False(ad.IsDisplayingFullscreenAd() || AudioListener.pause);

		LoseAGame();
		Press("VideoButton");
		Host.RunSeconds(2.1f);
		Continued();
		Assert.Empty(Host.exceptions);
	}

	// The start's config arrives after Receptiv's Start: NewConfigLoaded starts it with the config's ids
	// and it preloads one ad. A config without its ids leaves it off and Heyzap plays the videos.
	[Fact]
	public void ReceptivStartsOnceTheConfigHoldsItsIds()
	{
		Boot(Sys.Heyzap);
		Assert.True(ReceptivControllerScript.instance.isActive);
		Assert.Equal("sample-receptiv-server", MediabrixPlugin.hostServerID);
		Assert.Equal("sample-receptiv-app", MediabrixPlugin.hostAppID);
		Assert.Equal(1, MediabrixPlugin.host.fetchCount);
		Assert.True(ReceptivControllerScript.instance.IsAvailable());

		Boot(Sys.Heyzap, "\"receptivzoneid\":\"z\"");
		Assert.False(ReceptivControllerScript.instance.isActive || MediabrixPlugin.hostStarted);
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.Equal(1, HZIncentivizedAd.host.showCount);
	}

	// No interstitial when the interval is 0 or the config turns them off (the interval's count:
	// FlowTests).
	[Fact]
	public void InterstitialsFollowTheIntervalAndTheConfig()
	{
		Boot(Sys.Heyzap, "\"adinterval\":0");
		Assert.True(HZInterstitialAd.IsAvailable());
		Assert.False(ad.DisplayInterstitialAd());
		Assert.False(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));

		Boot(Sys.AppLovinExclusive, "\"interstitialads\":false");
		Assert.True(AppLovin.HasPreloadedInterstitial());
		Assert.False(ad.DisplayInterstitialAd());
	}

	[Fact]
	public void BannersFollowTheSwitchAndTheConfig()
	{
		Boot(Sys.Heyzap);
		ad.EnableBannerAds(true);
		Host.RunSeconds(1);
		Assert.True(HZBannerAd.hostLoaded && HZBannerAd.hostShowing);
		ad.EnableBannerAds(false);
		Assert.False(HZBannerAd.hostShowing);

		Boot(Sys.AppLovinExclusive);
		ad.EnableBannerAds(true);
		Assert.True(AppLovin.hostBannerShowing);

		Boot(Sys.AppLovinExclusive, "\"bannerads\":false");
		ad.EnableBannerAds(true);
		Assert.False(AppLovin.hostBannerShowing);
	}

	// No-ads restored from the store hides the banner and stops interstitials, for good and after a
	// restart; rewarded videos still play.
	[Fact]
	public void NoAdsSuspendsBannersAndInterstitialsNotVideos()
	{
		string data = BootTests.NewDataPath();
		Boot(Sys.AppLovinExclusive, null, data);
		ad.EnableBannerAds(true);
		BillingService.hostSetPurchased("com.example.thisgame.noads", true);
		IAPControllerScript.instance.RestorePurchases();
		Assert.True(SaveDataScript.instance.GetNoAds());
		Assert.False(AppLovin.hostBannerShowing);
		ad.SuspendAllAdvertising(false);
		Assert.False(AppLovin.hostBannerShowing);
		Assert.False(ad.DisplayInterstitialAd());
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Host.RunSeconds(2.1f);
		Assert.Equal(tokens0 + 25, Tokens());

		Boot(Sys.Heyzap, null, data);
		ad.EnableBannerAds(true);
		Host.RunSeconds(1);
		Assert.False(HZBannerAd.hostShowing);
		Assert.True(HZInterstitialAd.IsAvailable());
		Assert.False(ad.DisplayInterstitialAd());
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
	}

	// Banners come on as the first game ends, or from the start with defaultBannerOnFirstPlay;
	// not where the config turns them off.
	[Fact]
	public void BannersComeOnAsTheFirstGameEnds()
	{
		Boot(Sys.Heyzap);
		Assert.False(HZBannerAd.hostShowing);
		EndAGame();
		Host.RunSeconds(1);
		Assert.True(HZBannerAd.hostLoaded && HZBannerAd.hostShowing);

		Boot(Sys.AppLovinExclusive);
		Assert.False(AppLovin.hostBannerShowing);
		EndAGame();
		Assert.True(AppLovin.hostBannerShowing);

		Boot(Sys.AppLovinExclusive, "\"bannerads\":false");
		EndAGame();
		Assert.False(AppLovin.hostBannerShowing);

		Shared.Boot(null, Sys.AppLovinExclusive, null, c => c.defaultBannerOnFirstPlay = true);
		Assert.True(AppLovin.hostBannerShowing);
	}

	// No-ads saved (as restore records it) holds after a restart under AppLovin too: no banner
	// as a game ends and no interstitial (the config's ad interval 1).
	[Fact]
	public void SavedNoAdsHoldsAfterARestartWithAppLovin()
	{
		string data = BootTests.NewDataPath();
		Boot(Sys.AppLovinExclusive, null, data);
		BillingService.hostSetPurchased("com.example.thisgame.noads", true);
		IAPControllerScript.instance.RestorePurchases();

		Boot(Sys.AppLovinExclusive, "\"adinterval\":1", data);
		Assert.True(AppLovin.HasPreloadedInterstitial());
		EndAGame();
		Assert.False(AppLovin.hostBannerShowing);
		Assert.Equal(0, AppLovin.hostInterstitial.showCount);
	}

	// While the video is up the button's cool-down stands still and the end button does nothing.
	[Fact]
	public void AdUpHoldsTheContinuePanel()
	{
		Boot(Sys.Heyzap);
		LoseAGame();
		MediabrixPlugin.host.closeEarly = true; // closed after 2 s, no reward
		AdStandIn.hostAdSeconds = 4;
		Press("VideoButton");
		Host.RunSeconds(1.5f);
		Assert.True(ad.IsDisplayingFullscreenAd());
		Assert.False(Panel().videoButton.GetComponent<UIButton>().isEnabled);
		Press("EndGameButton");
		Assert.Equal(EGameState.Continue, GameControllerScript.instance.GetState());
		Host.RunSeconds(1.1f); // closed, the cool-down runs
		Assert.False(ad.IsDisplayingFullscreenAd() || Panel().videoButton.GetComponent<UIButton>().isEnabled);
		Host.RunSeconds(1);
		Assert.True(Panel().videoButton.GetComponent<UIButton>().isEnabled);
		Assert.Equal(tokens0, Tokens());
		Press("EndGameButton");
		Assert.Equal(EGameState.Title, GameControllerScript.instance.GetState());
	}

	[Fact]
	public void NoAdOverAnother()
	{
		Boot(Sys.Heyzap);
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.False(ad.DisplayInterstitialAd());
		Assert.False(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Host.RunSeconds(2.1f);
		Assert.True(ad.DisplayInterstitialAd());
		Assert.False(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Assert.False(ad.DisplayInterstitialAd());
		Assert.Equal(1, MediabrixPlugin.host.showCount + HZIncentivizedAd.host.showCount);
		Assert.Equal(1, HZInterstitialAd.host.showCount);
	}

	// Asking again while an ad loads starts no second load, for each service.
	[Fact]
	public void OneFetchAtATime()
	{
		Boot(Sys.AppLovinExclusive);
		ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens);
		ad.DisplayInterstitialAd(); // refused while the video is up
		Host.RunSeconds(2.1f); // closed: the next video loads
		int video = AppLovin.hostRewarded.fetchCount;
		for (int i = 0; i < 3; i++) Assert.False(ad.VideoAdReady());
		Assert.Equal(video, AppLovin.hostRewarded.fetchCount);

		AppLovin.hostInterstitial.fetchFails = true;
		Assert.True(ad.DisplayInterstitialAd());
		Host.RunSeconds(2.1f); // closed: a load starts, and fails
		int inter = AppLovin.hostInterstitial.fetchCount;
		for (int i = 0; i < 3; i++) Assert.False(ad.DisplayInterstitialAd());
		Assert.Equal(inter, AppLovin.hostInterstitial.fetchCount);
		Host.RunSeconds(1); // failed: the next refusal asks again
		Assert.False(ad.DisplayInterstitialAd());
		Assert.Equal(inter + 1, AppLovin.hostInterstitial.fetchCount);

		Boot(Sys.Heyzap);
		MediabrixPlugin.host.closeEarly = true;
		ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens);
		Host.RunSeconds(1.1f); // Receptiv's ad closed: its next loads
		int receptiv = MediabrixPlugin.host.fetchCount;
		ReceptivControllerScript.instance.FetchIncentivisedAd();
		ad.VideoAdReady();
		Assert.Equal(receptiv, MediabrixPlugin.host.fetchCount);
	}

	// The video's reward stands only on REWARDAPPROVED: not on a rejection, a time-out or an early close.
	[Fact]
	public void AppLovinRewardsOnlyAnApprovedVideo()
	{
		Boot(Sys.AppLovinExclusive);
		foreach (string ev in new[] { "REWARDREJECTED", "REWARDTIMEOUT", "early" })
		{
			AppLovin.hostRewardEvent = ev == "early" ? "REWARDAPPROVED" : ev;
			AppLovin.hostRewarded.closeEarly = ev == "early";
			Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
			Host.RunSeconds(3);
			Assert.Contains("HIDDENREWARDED", AppLovin.hostEvents);
			AppLovin.hostEvents.Clear();
			Assert.Equal(tokens0, Tokens());
		}
		AppLovin.hostRewarded.closeEarly = false;
		AppLovin.hostRewardEvent = "REWARDAPPROVED";
		Assert.True(ad.DisplayVideoAd(AdControllerScript.ERewardType.Tokens));
		Host.RunSeconds(2.1f);
		Assert.Equal(tokens0 + 25, Tokens());
	}
}
