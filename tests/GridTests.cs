using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Shared;

// Rounds on the grid, through the scenes as example/ builds them.
public class GridTests
{
	static GridControllerScript grid { get { return GameSceneScript.instance.gridController; } }

	// The title's Start, the tutorial pressed away; returns once the grid is in state (or false).
	static bool Start(GridControllerScript.EState state)
	{
		StartGame();
		return RunUntil(() => grid.GetState() == state, 5);
	}

	// Press on the play area, drag by (dx, dy) pixels over 10 frames, hold while the arrow turns, release.
	static void Swipe(float dx, float dy, int holdFrames = 30)
	{
		Vector3 start = new Vector3(540, 800, 0);
		Host.SetMousePosition(start);
		Host.SetMouseButton(0, true);
		Host.RunFrame();
		for (int i = 1; i <= 10; ++i)
		{
			Host.SetMousePosition(start + new Vector3(dx, dy, 0) * (i / 10f));
			Host.RunFrame();
		}
		Host.RunFrames(holdFrames);
		Host.SetMouseButton(0, false);
		Host.RunFrames(3);
	}

	// The grid's own CreateEntity, as a new row calls it: the entity hops onto the cell.
	static GameObject Create(GridEntityScript.EType type, int x, int y, int health = 1)
	{
		typeof(GridControllerScript).GetMethod("CreateEntity", BindingFlags.Instance | BindingFlags.NonPublic)
			.Invoke(grid, new object[] { new IntVector2(x, y), health, type });
		return Active(type).Last();
	}

	static List<GameObject> Active(GridEntityScript.EType type)
	{
		return grid.entityPools[(int)type].GetAllActiveObjectsList();
	}

	static IntVector2 Cell(GameObject obj)
	{
		return obj.GetComponent<GridEntityScript>().gridCell;
	}

	static List<GridEntityScript> Entities()
	{
		return grid.entityPools.SelectMany(p => p.GetAllActiveObjectsList()).Select(o => o.GetComponent<GridEntityScript>()).ToList();
	}

	static List<BallScript> Moving(BallScript.EBall type)
	{
		return Active(GridEntityScript.EType.Ball).Select(o => o.GetComponent<BallScript>())
			.Where(b => b.state == BallScript.EState.Moving && b.type == type).ToList();
	}

	// A row hops onto an edge row; a swipe launches the ant away from the drag (an upward drag
	// aims straight down, not clamped sideways); the round ends once no ball moves, the next
	// row is one stronger and every tile left hops one cell toward the paddle.
	[Fact]
	public void ARoundLaunchesOppositeTheDragAndDropsTheRowsOneCell()
	{
		Boot();
		Assert.True(Start(GridControllerScript.EState.Launch));
		Assert.True(RunUntil(() => GameControllerScript.instance.IsGameInteractive(), 2));
		List<GridEntityScript> first = Entities().Where(e => e.type != GridEntityScript.EType.Ball).ToList();
		Assert.NotEmpty(first);
		Assert.All(first, e => Assert.True(e.gridCell.y == 1 || e.gridCell.y == 11));
		Dictionary<GridEntityScript, IntVector2> before = first.ToDictionary(e => e, e => e.gridCell);
		int health = grid.newTileHealth;

		Swipe(0, 300);
		Assert.Equal(GridControllerScript.EState.Play, grid.GetState());
		BallScript ant = Moving(BallScript.EBall.Ant).Single();
		Vector3 v = ant.rBody.velocity;
		Assert.True(v.z < 0 && Mathf.Abs(v.x) < -v.z * 0.2f, "launched " + v);

		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.CreateTiles, 20));
		Assert.Empty(Moving(BallScript.EBall.Ant));
		Assert.Equal(health + 1, grid.newTileHealth);
		List<GridEntityScript> left = first.Where(e => e.gameObject.activeSelf && e.gridCell.Equals(before[e])).ToList();
		Assert.NotEmpty(left);
		Assert.Contains(Entities(), e => !left.Contains(e) && (e.gridCell.y == 0 || e.gridCell.y == 12));
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		foreach (GridEntityScript e in left)
		{
			IntVector2 a = before[e], b = e.gridCell;
			Assert.Equal(1, Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y));
			Assert.True(Math.Abs(b.y - 6) < Math.Abs(a.y - 6) || Math.Abs(b.x - 4) < Math.Abs(a.x - 4));
		}
		Assert.Empty(Host.exceptions);
	}

	// A flick released as soon as the drag ends launches along its aim, even straight
	// opposite the arrow's start (forward).
	[Fact]
	public void AQuickFlickLaunchesAlongItsAim()
	{
		Boot();
		Assert.True(Start(GridControllerScript.EState.Launch));
		Assert.True(RunUntil(() => GameControllerScript.instance.IsGameInteractive(), 2));
		Swipe(0, 300, 0);
		Vector3 v = Moving(BallScript.EBall.Ant).Single().rBody.velocity;
		Assert.True(Vector3.Angle(Vector3.back, new Vector3(v.x, 0, v.z)) < 5, "launched " + v);
	}

	// An empty board to set up: rows of no entities.
	static void BootEmptyRows()
	{
		Boot();
		grid.easyNumberOfEntitiesPerRowWeights = new float[] { 1f };
		Assert.True(Start(GridControllerScript.EState.CreateTiles));
	}

	// The nearest entity moves first, so the one behind follows into the cell it left; a blocked
	// step goes sideways, and with both steps blocked the entity stays.
	[Fact]
	public void DropsNearestFirstAndAroundBlockedCells()
	{
		BootEmptyRows();
		GameObject behind = Create(GridEntityScript.EType.NormalTile, 1, 9);
		GameObject near = Create(GridEntityScript.EType.NormalTile, 1, 8);
		GameObject sideways = Create(GridEntityScript.EType.NormalTile, 6, 10);
		GameObject stuck = Create(GridEntityScript.EType.NormalTile, 8, 2);
		grid.cellsOccupied[6, 9] = grid.cellsOccupied[8, 3] = grid.cellsOccupied[7, 2] = true;
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		Assert.Equal(new IntVector2(2, 8), Cell(near));
		Assert.Equal(new IntVector2(1, 8), Cell(behind));
		Assert.Equal(new IntVector2(5, 10), Cell(sideways));
		Assert.Equal(new IntVector2(8, 2), Cell(stuck));
		Assert.False(grid.cellsOccupied[1, 9]);
		Assert.True(grid.cellsOccupied[1, 8] && grid.cellsOccupied[2, 8]);
	}

	// Per row: the minimum of a type is forced, a type reaching its maximum is picked no more,
	// a type not yet unlocked at this health never comes; all on the chosen edge row.
	[Fact]
	public void SpawnsRowsByWeightWithinMinMaxAndUnlock()
	{
		Boot();
		int n = grid.entityPools.Length;
		grid.easyNumberOfEntitiesPerRowWeights = new float[] { 0, 0, 0, 0, 0, 1 };
		grid.easySpawnDirectionWeights = new float[] { 1, 0, 0 };
		grid.entityTypeAvailableFrom = new int[n];
		grid.entityTypeAvailableFrom[(int)GridEntityScript.EType.SpinnerTile] = 2;
		grid.easyEntityTypePerRowMin = new int[n];
		grid.easyEntityTypePerRowMin[(int)GridEntityScript.EType.Ball] = 1;
		grid.easyEntityTypePerRowMin[(int)GridEntityScript.EType.NormalTile] = 1;
		grid.easyEntityTypePerRowMax = Enumerable.Repeat(5, n).ToArray();
		grid.easyEntityTypePerRowMax[(int)GridEntityScript.EType.Ball] = 1;
		grid.easyEntityTypePerRowMax[(int)GridEntityScript.EType.NormalTile] = 2;
		grid.easyEntityTypeWeight = new float[n];
		grid.easyEntityTypeWeight[(int)GridEntityScript.EType.Token] = 0.001f;
		grid.easyEntityTypeWeight[(int)GridEntityScript.EType.NormalTile] = 1000f;
		grid.easyEntityTypeWeight[(int)GridEntityScript.EType.SpinnerTile] = 1000f;
		Assert.True(Start(GridControllerScript.EState.CreateTiles));
		Assert.Single(Active(GridEntityScript.EType.Ball));
		Assert.Equal(2, Active(GridEntityScript.EType.NormalTile).Count);
		Assert.Equal(2, Active(GridEntityScript.EType.Token).Count);
		Assert.Empty(Active(GridEntityScript.EType.SpinnerTile));
		Assert.All(Entities(), e => Assert.Equal(12, e.gridCell.y));
		Assert.Equal(2, grid.newTileHealth);

		// A seed bomb takes a free inner cell away from the paddle instead of the edge.
		grid.easyNumberOfEntitiesPerRowWeights = new float[] { 0, 1 };
		grid.easyEntityTypePerRowMin = new int[n];
		grid.easyEntityTypePerRowMin[(int)GridEntityScript.EType.SeedBombTile] = 1;
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		Swipe(0, 300);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.CreateTiles, 20));
		IntVector2 bomb = Cell(Active(GridEntityScript.EType.SeedBombTile).Single());
		Assert.True(bomb.y > 0 && bomb.y < 12 && Math.Abs(bomb.x - 4) > 1 && Math.Abs(bomb.y - 6) > 1, bomb.x + "," + bomb.y);
	}

	// Balls go out one per interval but never more than maxActiveBalls at once; all of them
	// go before the round ends, and the count stays for the next round. Aimed at a side wall,
	// they bounce straight back and the paddle takes them in.
	[Fact]
	public void LaunchesAllBallsUnderTheActiveCap()
	{
		Boot();
		grid.easyNumberOfEntitiesPerRowWeights = new float[] { 1f };
		grid.startNumBalls = 5;
		grid.maxActiveBalls = 2;
		grid.Reset();
		Assert.True(Start(GridControllerScript.EState.Launch));
		Assert.True(RunUntil(() => GameControllerScript.instance.IsGameInteractive(), 2));
		Host.RunFrame();
		Assert.Equal("5", grid.paddle.textDisplay.text);
		Swipe(300, 0);
		int most = 0;
		Assert.True(RunUntil(() =>
		{
			most = Math.Max(most, Moving(BallScript.EBall.Ant).Count);
			return grid.GetState() != GridControllerScript.EState.Play;
		}, 10));
		Assert.Equal(2, most);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		Host.RunFrame();
		Assert.Equal("5", grid.paddle.textDisplay.text);
	}

	// After the drop, ball pickups and tokens beside the paddle are taken away (a ball pickup
	// adds a ball, a token gives nothing); any other entity there ends the game.
	[Fact]
	public void CullsPickupsBesideThePaddleAndEndsOnATileThere()
	{
		BootEmptyRows();
		GameObject ball = Create(GridEntityScript.EType.Ball, 5, 7);
		GameObject token = Create(GridEntityScript.EType.Token, 3, 4);
		GameObject far = Create(GridEntityScript.EType.NormalTile, 4, 9);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		Host.RunFrame();
		Assert.NotEqual(BallScript.EState.Pickup, ball.GetComponent<BallScript>().state);
		Assert.False(token.activeSelf);
		Assert.Equal(0, SaveDataScript.instance.GetTokens());
		Assert.Equal("2", grid.paddle.textDisplay.text);
		Assert.Equal(new IntVector2(4, 8), Cell(far));

		// The continue clears the square of rowsToClearOnContinue around the paddle.
		GameObject kept = Create(GridEntityScript.EType.NormalTile, 0, 6);
		GameObject cleared = Create(GridEntityScript.EType.NormalTile, 1, 3);
		grid.ContinueGame();
		Assert.False(far.activeSelf || cleared.activeSelf);
		Assert.True(kept.activeSelf);
		Assert.False(grid.cellsOccupied[4, 8] || grid.cellsOccupied[1, 3]);
		Assert.Equal(GridControllerScript.EState.Launch, grid.GetState());

		// A tile stepping into the cells around the paddle: death, and the game scene ends.
		Create(GridEntityScript.EType.NormalTile, 4, 8, 10);
		Swipe(300, 0);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Death, 20));
		Assert.True(RunUntil(() => GameSceneScript.instance.IsGameOver(), 2));
	}

	// Hops keep the occupancy map in step. An entity stepping into the cell another
	// left, and landing first, keeps it held; one released mid-hop frees the cell it was going
	// to, not the one it left; one already on the paddle's cell stays.
	[Fact]
	public void HopsKeepTheCellsTheyLeaveAndTakeHeld()
	{
		BootEmptyRows();
		GridEntityScript behind = Create(GridEntityScript.EType.NormalTile, 1, 9).GetComponent<GridEntityScript>();
		GridEntityScript near = Create(GridEntityScript.EType.NormalTile, 1, 8).GetComponent<GridEntityScript>();
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		IntVector2 paddle = new IntVector2(4, 6);
		near.MoveToDestination(paddle, 0.1f);   // (2,8) to (2,7), landing after the one behind
		behind.MoveToDestination(paddle, 0f);   // (1,8) into (2,8)
		Host.RunSeconds(1f);
		Assert.Equal((new IntVector2(2, 7), new IntVector2(2, 8)), (near.gridCell, behind.gridCell));
		Assert.True(grid.cellsOccupied[2, 8] && grid.cellsOccupied[2, 7]);

		near.MoveToDestination(paddle, 0f);     // (2,7) to (3,7)
		behind.MoveToDestination(paddle, 0f);   // (2,8) into (2,7)
		near.Release();
		Host.RunSeconds(1f);
		Assert.Equal(new IntVector2(2, 7), behind.gridCell);
		Assert.True(grid.cellsOccupied[2, 7]);
		Assert.False(grid.cellsOccupied[3, 7]);

		GridEntityScript onPaddle = Create(GridEntityScript.EType.NormalTile, 4, 6).GetComponent<GridEntityScript>();
		Host.RunSeconds(1f);
		onPaddle.MoveToDestination(paddle, 0f);
		Host.RunSeconds(1f);
		Assert.Equal(paddle, onPaddle.gridCell);
		Assert.False(grid.cellsOccupied[4, 5]);
	}

	// With every ball of the pool handed out the launch still comes, with no ball on the
	// paddle; once balls are free again, the swipe launches one.
	[Fact]
	public void LaunchesWithTheBallPoolEmpty()
	{
		BootEmptyRows();
		ObjectPoolScript pool = grid.entityPools[(int)GridEntityScript.EType.Ball];
		List<GameObject> taken = new List<GameObject>();
		for (GameObject ball; (ball = pool.GetFreeObject(false)) != null; ) taken.Add(ball);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		Assert.True(RunUntil(() => GameControllerScript.instance.IsGameInteractive(), 2));
		taken.ForEach(pool.ReleaseObject);
		Swipe(0, 300);
		Assert.Single(Moving(BallScript.EBall.Ant));
		Assert.Empty(Host.exceptions);
	}

	// A row of health 100 puts a token in every free cell when there are fewer free cells
	// than tokensFor100 (here as many as the token pool holds).
	[Fact]
	public void TokensFor100FillTheFreeCellsWhenTooFew()
	{
		Boot();
		grid.easyNumberOfEntitiesPerRowWeights = new float[] { 1f };
		grid.startTileHealth = 100;
		grid.tokensFor100 = 100;   // 92 cells lie outside the paddle's 5x5
		grid.Reset();
		Assert.True(Start(GridControllerScript.EState.Launch));
		Assert.Equal(grid.entityPools[(int)GridEntityScript.EType.Token].size, Active(GridEntityScript.EType.Token).Count);
	}

	// A breaking seed bomb sends eight seeds out 45 degrees apart; each lives seedLife.
	[Fact]
	public void SeedBombBurstsIntoEightSeeds()
	{
		BootEmptyRows();
		GameObject bomb = Create(GridEntityScript.EType.SeedBombTile, 2, 9);
		Assert.True(RunUntil(() => grid.GetState() == GridControllerScript.EState.Launch, 5));
		bomb.GetComponent<TileScript>().Eliminate();
		Assert.Single(grid.destructionEffectPool.GetAllActiveObjectsList());
		List<BallScript> seeds = Moving(BallScript.EBall.Seed);
		Assert.Equal(8, seeds.Count);
		List<float> angles = seeds.Select(s => (Mathf.Round(Mathf.Atan2(s.rBody.velocity.x, s.rBody.velocity.z) * Mathf.Rad2Deg) + 360f) % 360f).OrderBy(a => a).ToList();
		Assert.Equal(new float[] { 0, 45, 90, 135, 180, 225, 270, 315 }, angles);
		Assert.True(RunUntil(() => Moving(BallScript.EBall.Seed).Count == 0, 3));
		Host.RunSeconds(1);
		Assert.Empty(grid.destructionEffectPool.GetAllActiveObjectsList());
	}
}
