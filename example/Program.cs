// The start: boots the game as a player does (scene 0, then what the game loads itself) and prints
// what it shows; then plays a game through a continue back to the title screen (Play.cs).
// Usage: dotnet run --project example [dataPath]
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = Array.Find(args, a => !a.StartsWith("--")) ?? Path.Combine(Path.GetTempPath(), "ants-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Console.WriteLine("data: " + dataPath);

		int frames = Game.Boot(dataPath);
		if (frames < 0)
		{
			Console.WriteLine("boot: the title screen did not open");
			Report();
			return 1;
		}
		Console.WriteLine("boot: title screen open after " + frames + " frames (" + Time.unscaledTime.ToString("0.00") + " s)");
		Report();
		bool played = Play.Run();
		Report();
		return played ? 0 : 1;
	}

	// What the game shows: loaded scenes, panels, the grid, score and tokens.
	public static void Report()
	{
		string scenes = "";
		for (int i = 0; i < SceneManager.sceneCount; ++i)
		{
			Scene scene = SceneManager.GetSceneAt(i);
			scenes += (i > 0 ? ", " : "") + scene.buildIndex + " " + scene.name;
		}
		Console.WriteLine("scenes loaded: " + scenes);

		GameControllerScript gc = GameControllerScript.instance;
		if (gc)
		{
			Console.WriteLine("game state: " + gc.GetState());
			Console.WriteLine("panels: title " + gc.titlescreenPanel.GetPanelState()
				+ ", continue " + gc.continuePanel.GetPanelState()
				+ ", shop " + gc.shopPanel.GetPanelState()
				+ ", more games " + gc.dramemexGamesPanel.GetPanelState()
				+ ", pause " + gc.pausePanel.GetPanelState());
		}
		else
		{
			Console.WriteLine("game state: no GameControllerScript");
		}

		if (DramemexConfigControllerScript.instance && DramemexGamesPanelScript.instance)
		{
			Console.WriteLine("remote config: tokens for continue " + DramemexConfigControllerScript.instance.TokensForContinue()
				+ ", ad interval " + DramemexConfigControllerScript.instance.AdInterval()
				+ ", more games listed " + DramemexGamesPanelScript.instance.IsReady());
		}

		GameSceneScript game = GameSceneScript.instance;
		if (game)
		{
			GridControllerScript grid = game.gridController;
			Console.WriteLine("game scene: " + game.GetState() + ", grid " + grid.GetState()
				+ ", next row health " + grid.newTileHealth + ", score " + game.Score());
		}
		else
		{
			Console.WriteLine("game scene: not loaded");
		}

		// Scripts' exceptions (the player logs them and goes on), each distinct one once.
		System.Collections.Generic.HashSet<string> seen = new System.Collections.Generic.HashSet<string>();
		foreach (Exception e in Host.exceptions)
		{
			if (seen.Add(e.GetType().Name + e.Message + e.StackTrace))
			{
				Console.WriteLine("exception: " + e);
			}
		}

		SaveDataScript save = SaveDataScript.instance;
		if (save)
		{
			Console.WriteLine("best score " + save.GetScore() + ", tokens " + save.GetTokens()
				+ ", music " + (save.MusicEnabled() ? "on" : "off"));
		}
	}
}
