using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Shared;

// The remote config, its downloads and the more-games panel, with the sample config of
// src/Config served from this machine.
public class ConfigTests
{
	static readonly string sampleFolder = Path.Combine(AppContext.BaseDirectory, "Config");

	static GameItemScript[] Items()
	{
		return UnityEngine.Object.FindObjectsOfType<GameItemScript>().OrderBy(i => i.transform.localPosition.y).ToArray();
	}

	static bool Filled()
	{
		return Items().Length == 2 && Items().All(i => i.banner.sprite2D != null);
	}

	// One item per other product with a banner, itemOffsetY apart, each showing its banner and
	// opening its own link when pressed.
	[Fact]
	public void MoreGamesPanelFillsFromFileUrlAndItemsOpenTheirLinks()
	{
		Boot();
		Assert.True(RunUntil(Filled));
		GameItemScript[] items = Items();
		DramemexGamesPanelScript panel = DramemexGamesPanelScript.instance;
		Assert.Equal(new[] { 0f, 247f }, items.Select(i => i.transform.localPosition.y));
		Assert.All(items, i => Assert.Same(panel.scrollView.transform, i.transform.parent));
		Assert.Equal(8, items[0].banner.sprite2D.texture.width);

		items[1].gameObject.SendMessage("OnClick");
		items[0].gameObject.SendMessage("OnClick");
		Assert.Equal(new[] { "market://details?id=com.dramemex.othergame2", "market://details?id=com.dramemex.othergame1" }, Host.openedURLs);
		Assert.Empty(Host.exceptions);
	}

	// The same sample served over HTTP by a server on 127.0.0.1; the config request bypasses caches.
	[Fact]
	public void ConfigAndBannersDownloadOverHttp()
	{
		using (LocalServer server = new LocalServer(sampleFolder))
		{
			Boot(server.url);
			Assert.True(RunUntil(Filled, 20, true));
			Assert.Equal(5, DramemexConfigControllerScript.instance.TokensForContinue());
			List<string> requests = server.Requests().Select(r => r.request).ToList();
			Assert.Contains(requests, r => r.StartsWith("GET /dramemexconfig.json?t="));
			Assert.Contains("GET /banner_othergame1.png", requests);
			Assert.Contains("GET /banner_othergame2.png", requests);
		}
	}

	// Open logs its event and resets the scroll; a filled panel does not ask for the games again.
	[Fact]
	public void OpeningTheFilledPanelLogsAndResetsScroll()
	{
		Boot();
		Assert.True(RunUntil(Filled));
		DramemexGamesPanelScript panel = DramemexGamesPanelScript.instance;
		Vector3 start = panel.scrollView.transform.localPosition;
		panel.scrollView.transform.localPosition = start + new Vector3(0, 300, 0);

		GameControllerScript.instance.PushState(EGameState.MoreGames);
		Assert.Contains("ClickedDramemexBadge", FlurryAnalytics.hostEvents);
		Assert.DoesNotContain("MoreGamesLink", FlurryAnalytics.hostEvents);
		Assert.Empty(Host.openedURLs);
		Assert.Equal(start, panel.scrollView.transform.localPosition);
	}

	// The continue panel's texts and token price come from this game's entry of the config.
	[Fact]
	public void ContinuePanelShowsConfigTextsAndTokenPrice()
	{
		Boot();
		ContinuePanelScript continuePanel = GameControllerScript.instance.continuePanel;
		continuePanel.Open();
		Assert.Equal("5", continuePanel.tokenPriceLabel.text);
		Assert.Equal("NICE ONE!", continuePanel.titleText.text);
		Assert.Equal("KEEP YOUR SCORE?", continuePanel.subtitleText.text);
		Assert.Equal("PAY\nAND PLAY", continuePanel.tokenContinueText.text);
	}

	// The ad and service getters answer from the config; a key this game's entry lacks keeps its
	// default (interstitials turned off by the config: AdTests).
	[Fact]
	public void AdGettersFollowTheConfig()
	{
		Boot();
		DramemexConfigControllerScript config = DramemexConfigControllerScript.instance;
		Assert.True(AdControllerScript.instance.VideoAdReady());
		Assert.Equal(25, config.VideoReward());
		Assert.False(config.ChristmasCountdownSupport());
		Assert.Equal("SAMPLE_APPLOVIN_KEY", config.GetProductString("applovinkey", "x"));
		Assert.Equal("sample-receptiv-zone", config.ReceptivZoneID());
		Assert.True(config.IsConfigFileInDate());

		Boot(ServeConfig("{\"products\":{\"thisgame\":{\"adinterval\":5,\"videoads\":false}}}"));
		config = DramemexConfigControllerScript.instance;
		Assert.True(RunUntil(() => config.GetAllProducts() != null));
		Assert.Equal(5, config.AdInterval());
		Assert.False(config.VideoAdsEnabled());
		Assert.Equal(20, config.VideoReward());
		Assert.False(AdControllerScript.instance.VideoAdReady());
		Assert.False(DramemexGamesPanelScript.instance.IsReady());
	}

	// A failed config download keeps the defaults and is tried again after its retry time; an
	// empty panel, when opened, asks for the games again (the store's publisher page).
	[Fact]
	public void FailedDownloadIsRetriedAndDefaultsStayMeanwhile()
	{
		Boot(new Uri(BootTests.NewDataPath() + "/missing/").AbsoluteUri);
		DramemexConfigControllerScript config = DramemexConfigControllerScript.instance;
		Host.RunSeconds(2);
		Assert.Null(config.GetAllProducts());
		Assert.False(config.IsConfigFileInDate());
		Assert.Equal(20, config.TokensForContinue());
		Assert.Equal(20, config.VideoReward());

		GameControllerScript.instance.PushState(EGameState.MoreGames);
		Assert.Equal(new[] { "market://search?q=pub:Dramemex Ltd" }, Host.openedURLs);
		Assert.Contains("MoreGamesLink", FlurryAnalytics.hostEvents);
		Assert.Contains("ClickedDramemexBadge", FlurryAnalytics.hostEvents);
		GameControllerScript.instance.PopState();

		DownloadManagerScript.serverAddress = sample;
		Host.frameTime = 0.5f;
		Host.RunSeconds(20);
		Assert.Null(config.GetAllProducts());
		Host.RunSeconds(12);
		Assert.True(RunUntil(Filled));
		Assert.Equal(5, config.TokensForContinue());
	}

	// BackgroundLoadManagerScript: one load at a time in queue order; a duplicate request joins the
	// pending one or is answered at once once loaded; a failed load is dropped and may be queued
	// again; a file absent from the cache is refused.
	[Fact]
	public void BackgroundLoadQueueRules()
	{
		Boot();
		BackgroundLoadManagerScript loader = BackgroundLoadManagerScript.instance;
		Assert.True(RunUntil(() => !loader.IsLoading() && Filled()));
		foreach (string f in new[] { "a.txt", "b.txt", "c.txt" })
		{
			File.WriteAllText(Path.Combine(Application.temporaryCachePath, f), f);
		}
		List<string> calls = new List<string>();
		LoadCallback record = (file, ok) => calls.Add(file + " " + ok);

		Assert.False(loader.LoadFile("absent.txt", record));
		Assert.True(loader.LoadFile("a.txt", record));
		Assert.True(loader.LoadFile("b.txt", record));
		Assert.True(loader.LoadFile("a.txt", record));
		Assert.True(loader.LoadFile("c.txt", record));
		File.Delete(Path.Combine(Application.temporaryCachePath, "c.txt"));

		Host.RunFrame();
		Assert.True(loader.IsLoading("a.txt"));
		Assert.False(loader.IsLoading("b.txt"));
		Assert.True(loader.PendingLoad("b.txt"));
		Assert.True(RunUntil(() => calls.Count == 4 && !loader.IsLoading()));
		Assert.Equal(new[] { "a.txt True", "a.txt True", "b.txt True", "c.txt False" }, calls);

		DateTime modified;
		Assert.Equal("a.txt", loader.GetFileData("a.txt", out modified).text);
		loader.LoadFile("a.txt", record);
		Assert.Equal("a.txt True", calls[4]);
		Assert.Null(loader.GetFileData("c.txt", out modified));
		Assert.False(loader.PendingLoad("c.txt"));
		Assert.False(loader.LoadFile("c.txt", record));
		File.WriteAllText(Path.Combine(Application.temporaryCachePath, "c.txt"), "c");
		Assert.True(loader.LoadFile("c.txt", record));
		Assert.True(loader.PendingLoad("c.txt"));
	}
}
