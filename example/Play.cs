// The start's scripted play, after the boot: presses and swipes as a player would, and prints what
// the game shows. No game logic here: only input (the buttons' handlers, the mouse) and reading the
// game's objects.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Play
{
	static GameControllerScript gc;
	static GridControllerScript grid;
	static int round, tokens, hits, effects, seeds, pickups;
	// Last frame's board: each tile's health, each pickup (ball or token) as 0.
	static Dictionary<GameObject, int> board = new Dictionary<GameObject, int>();
	static List<string> events = new List<string>();
	// Each entity's cell once a round's new row is on, to tell the drop.
	static Dictionary<GridEntityScript, IntVector2> cells = new Dictionary<GridEntityScript, IntVector2>();
	// Break effects and seeds out last frame.
	static HashSet<GameObject> live = new HashSet<GameObject>();

	// Start, the tutorial, a game to its end, a continue (paid in tokens when they cover it, else by
	// the video), play to the end again, the title screen.
	public static bool Run()
	{
		gc = GameControllerScript.instance;
		grid = GameSceneScript.instance.gridController;
		tokens = SaveDataScript.instance.GetTokens();
		Console.WriteLine("press Start (title panel " + gc.titlescreenPanel.GetPanelState() + ")");
		gc.titlescreenPanel.StartGame();
		if (!Until(() => gc.IsTutorialDisplayed(), 120)) return Fail("no tutorial shown");
		Console.WriteLine("tutorial shown; press it away");
		gc.globalPanelScript.OnTutorialPress();
		if (!PlayToEnd()) return false;

		if (!Until(() => gc.continuePanel.GetPanelState() == PanelScript.EState.Open, 600)) return Fail("no continue offered");
		int price = DramemexConfigControllerScript.instance.TokensForContinue();
		bool byTokens = gc.continuePanel.tokenButton.activeSelf;
		Console.WriteLine("continue offered: " + tokens + " tokens earned, a continue costs " + price + "; press the " + (byTokens ? "token" : "video") + " button");
		if (byTokens) gc.continuePanel.OnTokenPress();
		else gc.continuePanel.OnVideoPress();
		Until(() => false, 2);
		if (gc.GetState() != EGameState.Ingame) return Fail("no continue");
		Console.WriteLine((byTokens ? "paid " + price + " tokens" : "watched the video") + " and continued: tokens left " + SaveDataScript.instance.GetTokens() + ", game " + gc.GetState() + ", grid " + grid.GetState()
			+ ", tiles " + Count(true) + " left after clearing around the paddle");
		if (!PlayToEnd()) return false;

		if (!Until(() => Game.TitleOpen(), 600)) return Fail("title screen did not come back");
		Console.WriteLine("title screen again: grid " + grid.GetState() + ", best score saved " + SaveDataScript.instance.GetScore()
			+ ", tokens " + SaveDataScript.instance.GetTokens());
		return true;
	}

	// Rounds until the game scene ends: a line per round, then what the balls did.
	static bool PlayToEnd()
	{
		for (;;)
		{
			if (!Until(() => grid.GetState() == GridControllerScript.EState.Launch && gc.IsGameInteractive() || GameSceneScript.instance.IsGameOver(), 1200)) return Fail("no launch");
			if (GameSceneScript.instance.IsGameOver())
			{
				Console.WriteLine("game over: a tile reached the cells around the paddle (" + Near() + "), score " + GameSceneScript.instance.Score());
				cells.Clear();
				return true;
			}
			Until(() => false, 2);
			int moved = 0;
			foreach (KeyValuePair<GridEntityScript, IntVector2> cell in cells)
				if (cell.Key.gameObject.activeSelf && Math.Abs(cell.Key.gridCell.x - cell.Value.x) + Math.Abs(cell.Key.gridCell.y - cell.Value.y) == 1) moved++;
			if (cells.Count > 0) Console.WriteLine("  drop: " + moved + " of " + cells.Count + " moved one cell toward the paddle");
			Console.WriteLine("round " + ++round + ": next row health " + grid.newTileHealth + ", tiles " + Count(true) + ", pickups " + Count(false)
				+ ", balls " + grid.paddle.textDisplay.text + ", score " + GameSceneScript.instance.Score() + ", tokens " + tokens);
			Swipe(Aim());
			float start = Time.time;
			hits = effects = seeds = pickups = 0;
			if (!Until(() => grid.GetState() != GridControllerScript.EState.Play, 60 * 60)) return Fail("round did not end");
			if (pickups > 0) events.Add(pickups + " ball pickups hit");
			if (seeds > 0) events.Add(seeds + " seeds out");
			Console.WriteLine("  " + hits + " hits, " + effects + " break effects" + (events.Count > 0 ? ", " + string.Join(", ", events) : "")
				+ "; no ball moving after " + (Time.time - start).ToString("0.0") + " s");
			events.Clear();
			cells.Clear();
			int top = 0, bottom = 0;
			foreach (ObjectPoolScript pool in grid.entityPools)
				foreach (GameObject obj in pool.GetAllActiveObjectsList())
				{
					GridEntityScript e = obj.GetComponent<GridEntityScript>();
					BallScript ball = obj.GetComponent<BallScript>();
					if (ball && ball.state != BallScript.EState.Pickup) continue;
					cells[e] = e.gridCell;
					if (e.gridCell.y == grid.grid.numCells.y - 1) top++;
					else if (e.gridCell.y == 0) bottom++;
				}
			if (grid.GetState() == GridControllerScript.EState.CreateTiles)
				Console.WriteLine("  new row of health " + (grid.newTileHealth - 1) + " hops on: " + top + " onto the top row, " + bottom + " onto the bottom row");
		}
	}

	// Tiles, or pickups (ball pickups and tokens) on the board.
	static int Count(bool tiles)
	{
		int n = 0;
		foreach (ObjectPoolScript pool in grid.entityPools)
			foreach (GameObject obj in pool.GetAllActiveObjectsList())
			{
				BallScript ball = obj.GetComponent<BallScript>();
				if (tiles ? (bool)obj.GetComponent<TileScript>() : !obj.GetComponent<TileScript>() && (!ball || ball.state == BallScript.EState.Pickup)) n++;
			}
		return n;
	}

	// What stands in the cells around the paddle's.
	static string Near()
	{
		List<string> near = new List<string>();
		foreach (ObjectPoolScript pool in grid.entityPools)
			foreach (GameObject obj in pool.GetAllActiveObjectsList())
			{
				GridEntityScript e = obj.GetComponent<GridEntityScript>();
				if (e.type != GridEntityScript.EType.Ball && Math.Abs(e.gridCell.x - grid.grid.numCells.x / 2) <= 1 && Math.Abs(e.gridCell.y - grid.grid.numCells.y / 2) <= 1)
					near.Add(Name(obj));
			}
		return string.Join(" ", near);
	}

	static string Name(GameObject obj)
	{
		GridEntityScript e = obj.GetComponent<GridEntityScript>();
		return e.type.ToString().Replace("Tile", "") + "@" + e.gridCell.x + "," + e.gridCell.y;
	}

	// The player's aim: a token when one is out, else the tile nearest the paddle.
	static Vector3 Aim()
	{
		Vector3 paddle = grid.paddle.transform.position, best = paddle + Vector3.forward;
		float bestScore = float.MaxValue;
		foreach (ObjectPoolScript pool in grid.entityPools)
			foreach (GameObject obj in pool.GetAllActiveObjectsList())
			{
				GridEntityScript e = obj.GetComponent<GridEntityScript>();
				if (e.type == GridEntityScript.EType.Ball) continue;
				float score = (obj.transform.position - paddle).sqrMagnitude - (e.type == GridEntityScript.EType.Token ? 1000f : 0f);
				if (score < bestScore)
				{
					bestScore = score;
					best = obj.transform.position;
				}
			}
		Vector3 d = best - paddle;
		d.y = 0;
		return d.normalized;
	}

	// Press on the play area, drag away from where the ants should go, hold while the arrow turns, release.
	static void Swipe(Vector3 dir)
	{
		Camera cam = Camera.main;
		Vector3 drag = cam.WorldToScreenPoint(grid.paddle.transform.position) - cam.WorldToScreenPoint(grid.paddle.transform.position + dir);
		drag.z = 0;
		drag = drag.normalized * 300f;
		Vector3 start = new Vector3(Screen.width * 0.5f, Screen.height * 0.4f, 0);
		Host.SetMousePosition(start);
		Host.SetMouseButton(0, true);
		Until(() => false, 1);
		for (int i = 1; i <= 10; ++i)
		{
			Host.SetMousePosition(start + drag * (i / 10f));
			Until(() => false, 1);
		}
		Until(() => false, 30);
		Vector3 arrow = grid.launchArrow.GetArrowDirection();
		Host.SetMouseButton(0, false);
		Until(() => false, 1);
		Console.WriteLine("  swipe: drag (" + (int)drag.x + ", " + (int)drag.y + ") px, arrow (" + arrow.x.ToString("0.00") + ", " + arrow.z.ToString("0.00")
			+ ") on the board, " + (grid.GetState() == GridControllerScript.EState.Play ? "ants launched" : "no launch"));
	}

	// Runs frames until the condition holds; false after max frames.
	static bool Until(Func<bool> done, int max)
	{
		for (int i = 0; i < max; ++i)
		{
			if (done()) return true;
			Host.RunFrame();
			Watch();
		}
		return done();
	}

	// Notes what changed in a frame: tile hits and breaks, pickups taken, tokens, new break effects and seeds.
	static void Watch()
	{
		Dictionary<GameObject, int> now = new Dictionary<GameObject, int>();
		HashSet<GameObject> fresh = new HashSet<GameObject>(grid.destructionEffectPool.GetAllActiveObjectsList());
		int t = SaveDataScript.instance.GetTokens();
		foreach (ObjectPoolScript pool in grid.entityPools)
			foreach (GameObject obj in pool.GetAllActiveObjectsList())
			{
				TileScript tile = obj.GetComponent<TileScript>();
				BallScript ball = obj.GetComponent<BallScript>();
				int before;
				bool known = board.TryGetValue(obj, out before);
				if (ball && ball.state != BallScript.EState.Pickup)
				{
					if (known) pickups++;
					if (ball.type == BallScript.EBall.Seed) fresh.Add(obj);
					continue;
				}
				now[obj] = tile ? tile.health : 0;
				if (tile && known && tile.health < before)
				{
					hits += before - tile.health;
					if (tile.health <= 0) events.Add("broke " + Name(obj));
				}
			}
		foreach (GameObject obj in board.Keys)
			if (!now.ContainsKey(obj) && !obj.activeSelf && obj.GetComponent<CollectibleTokenScript>())
				events.Add((t > tokens ? "token " : "token lost ") + Name(obj));
		foreach (GameObject obj in fresh)
			if (!live.Contains(obj))
			{
				if (obj.GetComponent<BallScript>()) seeds++;
				else effects++;
			}
		live = fresh;
		board = now;
		if (t != tokens) events.Add("tokens " + tokens + " -> " + t);
		tokens = t;
	}

	static bool Fail(string why)
	{
		Console.WriteLine("play: " + why + " (game " + gc.GetState() + ", scene " + GameSceneScript.instance.GetState() + ", grid " + grid.GetState() + ")");
		return false;
	}
}
