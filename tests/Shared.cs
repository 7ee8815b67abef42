using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Steps the test files share: booting with a config server, running frames, a game from the title.
public static class Shared
{
	public static readonly string sample = new Uri(AppContext.BaseDirectory + "Config/").AbsoluteUri;

	// Boots as the start boots, with this ad system and config server (the sample's folder when null).
	// The sample's score server is the start's own, not running here: its URL is dropped.
	// configure sets other inspector values of ConfigCommonScript.
	public static void Boot(string server = null, AdControllerScript.EAdSystem ads = AdControllerScript.EAdSystem.Editor, string dataPath = null, Action<ConfigCommonScript> configure = null)
	{
		DownloadManagerScript.serverAddress = server ?? sample;
		Game.adSystem = ads;
		Game.configure = configure;
		try
		{
			Assert.True(Game.Boot(dataPath ?? BootTests.NewDataPath()) > 0);
		}
		finally
		{
			Game.adSystem = AdControllerScript.EAdSystem.Editor;
			Game.configure = null;
		}
		if (server == null)
		{
			DramemexConfigControllerScript config = DramemexConfigControllerScript.instance;
			((Dictionary<string, object>)config.GetAllProducts()[config.appID]).Remove("influenceurl");
		}
	}

	// A folder URL whose config file holds json.
	public static string ServeConfig(string json)
	{
		string folder = BootTests.NewDataPath();
		File.WriteAllText(Path.Combine(folder, "dramemexconfig.json"), json);
		return new Uri(folder + "/").AbsoluteUri;
	}

	// Runs frames (60 a second of game time) until done holds; sleeps a moment per frame when a
	// server of the test's answers on its own thread.
	public static bool RunUntil(Func<bool> done, float seconds = 10, bool sleep = false)
	{
		for (int frame = (int)(seconds * 60); frame > 0 && !done(); frame--)
		{
			Host.RunFrame();
			if (sleep)
			{
				Thread.Sleep(2);
			}
		}
		return done();
	}

	// A tap on the button object of that name (NGUI sends OnClick, its onClick calls the handler).
	public static void Press(string button)
	{
		GameObject.Find(button).SendMessage("OnClick");
	}

	// The title's start button, then the tutorial pressed away when shown.
	public static void StartGame()
	{
		Press("StartGameButton");
		Assert.Equal(EGameState.Ingame, GameControllerScript.instance.GetState());
		if (GameControllerScript.instance.IsTutorialDisplayed())
		{
			Press("Tutorial");
		}
	}

	// A game started and under way.
	public static void StartPlaying()
	{
		StartGame();
		Assert.True(RunUntil(() => GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.Normal));
	}

	public static bool IsOpen(PanelScript panel)
	{
		return panel.GetPanelState() == PanelScript.EState.Open;
	}

	public static bool TitleBack()
	{
		return GameControllerScript.instance.GetState() == EGameState.Title && IsOpen(GameControllerScript.instance.titlescreenPanel);
	}

	// Loses through the game's own path (what the grid calls when a tile reaches the paddle), then
	// waits for the continue offer to open or the title screen to come back.
	public static void Lose()
	{
		GameSceneScript.instance.SetGameOver();
		Assert.True(RunUntil(() => IsOpen(GameControllerScript.instance.continuePanel) || TitleBack()));
	}
}

// A server on 127.0.0.1 that the test starts: answers each request with the file of that name from
// folder (404 when absent), or with status when there is no folder; records each request.
public sealed class LocalServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string folder;
	readonly List<(string request, string body)> requests = new List<(string, string)>();
	public readonly string url;
	public volatile int status = 200;

	public LocalServer(string folder = null)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		this.folder = folder;
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext c;
			try { c = await listener.GetContextAsync(); } catch { return; }
			string body = new StreamReader(c.Request.InputStream).ReadToEnd();
			lock (requests) requests.Add((c.Request.HttpMethod + " " + c.Request.RawUrl, body));
			string file = folder == null ? null : Path.Combine(folder, c.Request.Url.AbsolutePath.TrimStart('/'));
			byte[] data = file != null && File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
			c.Response.StatusCode = file == null ? status : data.Length > 0 ? 200 : 404;
			c.Response.OutputStream.Write(data, 0, data.Length);
			c.Response.Close();
		}
	}

	// The requests so far: method and path, and body.
	public List<(string request, string body)> Requests()
	{
		lock (requests) return new List<(string, string)>(requests);
	}

	public void Dispose()
	{
		listener.Close();
	}
}
