using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Runs the board as a state machine. Update calls UpdateState every frame. SetState first runs
/// ExitState while `state` still holds the old value, then runs the enter code for the new state,
/// and assigns `state` last. A normal round goes CreateTiles, DropTiles, then Launch or Death.
/// Launch moves to Play when the player releases, and Play returns to CreateTiles once every ball
/// has stopped. Each board entity comes from one of entityPools.
/// </summary>
public class GridControllerScript : MonoBehaviour
{
	/// <summary>
	/// Idle and IntroIdle both wait for the scene to reach Normal before creating tiles. ClearBoard
	/// removes one entity per frame until the board is empty.
	/// </summary>
	public enum EState
	{
		Idle,
		Launch,
		Play,
		DropTiles,
		CreateTiles,
		Death,
		ClearBoard,
		IntroIdle,
	};

	/// <summary>
	/// CreateNewTiles picks one direction per row by weight. Bottom offers grid row 0 as spawn
	/// cells, Top offers the last row, and Both offers both rows.
	/// </summary>
	enum ESpawnDirection
	{
		Top,
		Bottom,
		Both,
	};

	[Header("Object Pools")]
	[NamedArray(typeof(GridEntityScript.EType))]
	public ObjectPoolScript[] entityPools;
	public ObjectPoolScript destructionEffectPool;
	
	/// <summary>
	/// entityTypeAvailableFrom[i] is the newTileHealth at which type i unlocks. While newTileHealth
	/// is below it, CreateNewTiles zeroes that type's weight and skips the type when filling
	/// per-row minimums.
	/// </summary>
	[Header("Progression")]
	[NamedArray(typeof(GridEntityScript.EType))]
	public int[] entityTypeAvailableFrom;
	
	/// <summary>
	/// CreateNewTiles passes each easy array, with its hard counterpart and
	/// GameSceneScript.instance.Difficulty(), to MathfExt.ArrayLerp. The index picked from the
	/// per-row weights is used directly as the number of entities the row tries to create.
	/// </summary>
	[Header("Difficulty Easy")]
	[NamedArray(typeof(GridEntityScript.EType))]
	public int[] easyEntityTypePerRowMin;
	[NamedArray(typeof(GridEntityScript.EType))]
	public int[] easyEntityTypePerRowMax;
	[NamedRangeArray(typeof(GridEntityScript.EType), 0f, 1f)]
	public float[] easyEntityTypeWeight;
	[Range(0f, 1f)]
	public float[] easyNumberOfEntitiesPerRowWeights;
	[NamedRangeArray(typeof(ESpawnDirection), 0f, 1f)]
	public float[] easySpawnDirectionWeights;
	
	[Header("Difficulty Hard")]
	[NamedArray(typeof(GridEntityScript.EType))]
	public int[] hardEntityTypePerRowMin;
	[NamedArray(typeof(GridEntityScript.EType))]
	public int[] hardEntityTypePerRowMax;
	[NamedRangeArray(typeof(GridEntityScript.EType), 0f, 1f)]
	public float[] hardEntityTypeWeight;
	[Range(0f, 1f)]
	public float[] hardNumberOfEntitiesPerRowWeights;
	[NamedRangeArray(typeof(ESpawnDirection), 0f, 1f)]
	public float[] hardSpawnDirectionWeights;

	[Header("Audio")]
	public AudioClip break100Sound;

	[Header("Game Settings")]
	public float arrowLengthMultiplier = 20f;
	public float arrowMinLength = 5f;
	public LaunchArrowScript launchArrow;
	public PaddleScript paddle;
	public AudioClip fireBallSound;
	/// <summary>
	/// Seconds between successive launches in Play. launchTime counts down from this value after
	/// each ball is fired.
	/// </summary>
	public float launchInterval = 0.1f;
	/// <summary>
	/// Length of the drop phase. CalculateTileDestinations spreads the entities' start delays
	/// across it, and DropTiles waits at least this long.
	/// </summary>
	public float dropTime = 0.5f;
	/// <summary>
	/// The paddle counter steps by one toward its target at most once per interval, which is about
	/// thirty steps a second with the default.
	/// </summary>
	public float valueChangeDuration = 1f / 30f;
	public int startNumBalls = 1;
	public int startTileHealth = 1;
	/// <summary>
	/// Compared against the count of moving Ant balls. When the cap is reached, Play holds further
	/// launches until that count falls.
	/// </summary>
	public int maxActiveBalls = 100;
	/// <summary>
	/// ContinueGame releases every entity within this many cells of paddlePosition on both axes.
	/// With the default of 3, that is a 7 by 7 square.
	/// </summary>
	public int rowsToClearOnContinue = 3;
	/// <summary>
	/// Upper bound on the tokens scattered when newTileHealth reaches a multiple of 100.
	/// </summary>
	public int tokensFor100 = 50;

	[Header("Presentation")]
	public GameObject introBallRoot;
	public float introBallSpeed = 2f;
	private BallScript introBallScript;

	/// <summary>
	/// Set on every CreateTiles entry by GetHighestTileHealths and read through GetMinHealth and
	/// GetMaxHealth.
	/// </summary>
	private int maxHealth;
	private int minHealth;
	private SwipeDetectionScript swipe;
	private EState state;
	private bool fingerPressed;
	/// <summary>
	/// Reset to 0 on entering Play. CollectedBall raises it together with numBalls, so during Play
	/// a collected ball does not become an extra pending launch.
	/// </summary>
	private int ballsLaunched;
	private int numBalls = 1;
	private Vector3 launchDir;
	private float launchTime;
	private float dropTimer;
	/// <summary>
	/// Set true on entering Play. BallHitBottomWall stores the first non-pickup ball's position in
	/// firstImpactPosition and then clears this flag.
	/// </summary>
	private bool firstImpactWithBottom;
	private Vector3 firstImpactPosition;
	/// <summary>
	/// The ball shown at the launch point during Launch. Play fires it first and then clears this
	/// field.
	/// </summary>
	private BallScript launchBall;
	/// <summary>
	/// paddleValue is the number drawn on the paddle. UpdatePaddleText steps it toward
	/// paddleDestValue.
	/// </summary>
	private int paddleValue;
	private int paddleDestValue;
	private float valueChangeTimer;
	/// <summary>
	/// LateUpdate zeroes this counter, so CanPlayImpact returns true to only one caller per frame.
	/// </summary>
	private int impactCounter;
	
	private Vector3 introBallOnscreenPos;
	private Vector3 introBallOffscreenPos;
	private Vector3 introBallScale;
	private float introT;
	/// <summary>
	/// The grid cell at the board centre, set once in Awake. Drop targets, the game-over ring,
	/// pickup culling and continue clearing all measure distance from it. For a 7 by 10 grid it is
	/// (3, 5).
	/// </summary>
	private IntVector2 paddlePosition;
	private MovementScript introBallMovement;

	public int newTileHealth { get; private set; }
	public GridScript grid { get; private set; }
	public int[] maxHealthPerType { get; private set; }
	public int[] minHealthPerType{ get; private set; }
	public Vector3 launchPosition { get; private set; }
	/// <summary>
	/// Sized to the grid in Awake. CreateEntity spawns nothing when the target cell is marked true
	/// here. GetOccupiedCells builds its own separate array instead of reading this one.
	/// </summary>
	public bool[,] cellsOccupied { get; private set; }

	/// <summary>
	/// Caches components and sizes the per-type health arrays from entityPools.Length. The intro
	/// ball's onscreen position and scale are read before it is moved to local zero with zero
	/// scale, so UpdateIntroBall can animate it back to them.
	/// </summary>
	private void Awake()
	{
		introBallMovement = introBallRoot.GetComponentInChildren<MovementScript>();
		maxHealthPerType = new int[entityPools.Length];
		minHealthPerType = new int[entityPools.Length];
		grid = GetComponent<GridScript>();
		swipe = GetComponent<SwipeDetectionScript>();
		firstImpactPosition = Vector3.zero;
		launchArrow.SetArrow(Vector3.forward, 0f, true);
		launchArrow.gameObject.SetActive(false);
		// Depends on grid, so the GetComponent call above must come first. Integer division rounds
		// the centre down on odd sizes.
		paddlePosition = new IntVector2(grid.numCells.x / 2, grid.numCells.y / 2);
		introBallOnscreenPos = introBallMovement.transform.localPosition;
		introBallOffscreenPos = Vector3.zero;
		introBallScale = introBallMovement.transform.localScale;
		introBallScript = introBallRoot.GetComponentInChildren<BallScript>();
		introBallScript.SetLocalPosition(introBallOffscreenPos);
		introBallMovement.localScale = Vector3.zero;
		cellsOccupied = new bool[grid.numCells.x, grid.numCells.y];
	}

	/// <summary>
	/// Keeps the intro ball hidden and not spinning until UpdateIntroBall shows it in IntroIdle.
	/// </summary>
	private void Start()
	{
		introBallScript.SetState(BallScript.EState.Intro);
		introBallRoot.SetActive(false);
		introBallRoot.GetComponent<RotateScript>().enabled = false;
	}

	private void Update()
	{
		UpdateState();
		UpdateIntroBall();
	}

	/// <summary>
	/// Gravity forces act on rigidbodies, so they are applied in the physics step and only while
	/// balls are in Play.
	/// </summary>
	private void FixedUpdate()
	{
		if(state == EState.Play)
		{
			ProcessGravitySources();
		}
	}

	/// <summary>
	/// There is no same-state check, so asking for the current state runs its exit and enter code
	/// again.
	/// </summary>
	private void SetState(EState newState)
	{
		ExitState(newState);
		switch(newState)
		{
		case EState.Idle:
			// Entering Idle returns every entity in every pool.
			foreach(ObjectPoolScript pool in entityPools)
			{
				pool.ReleaseAllObjects();
			}
			paddle.ResetPosition(GetTouchLineStartPosition());
			break;
		case EState.IntroIdle:
			break;
		case EState.CreateTiles:
			// The new row is created at the current newTileHealth. The health ranges and tile
			// colours are refreshed next, and only then is newTileHealth raised for the following
			// row.
			CreateNewTiles();
			GetHighestTileHealths(minHealthPerType, maxHealthPerType, out minHealth, out maxHealth);
			UpdateTileColours();
			++newTileHealth;
			break;
		case EState.DropTiles:
			// Restarting the timer makes UpdateState wait a full dropTime before leaving
			// DropTiles.
			dropTimer = 0f;
			CalculateTileDestinations();
			break;
		case EState.Launch:
			paddle.SetState(PaddleScript.EState.Appear);
			swipe.cursorMode = SwipeDetectionScript.ECursor.StartPos;
			// launchPosition and launchDir start from the paddle's current pose. HandleControls
			// overwrites both while the player swipes.
			launchPosition = paddle.transform.localPosition;
			launchDir = paddle.transform.forward;
			launchArrow.gameObject.SetActive(true);
			// Can be null when the ball pool is empty. Play then creates balls on demand instead,
			// and the arrow starts at the launch position.
			launchBall = CreateAndPositionBall();
			launchArrow.SetPosition(launchBall ? launchBall.transform.localPosition : launchPosition);
			launchArrow.SetArrow(launchDir, 1f, true);
			break;
		case EState.Play:
			ballsLaunched = 0;
			// A launchTime of zero lets the first ball go on the first Play update.
			launchTime = 0f;
			impactCounter = 0;
			firstImpactWithBottom = true;
			break;
		case EState.Death:
			paddle.SetState(PaddleScript.EState.Idle);
			GameSceneScript.instance.SetGameOver();
			break;
		case EState.ClearBoard:
			break;
		}

		state = newState;
	}

	private void UpdateState()
	{
		switch(state)
		{
		case EState.Idle:
			UpdatePaddleText();
			if(GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.Normal)
				SetState(EState.CreateTiles);
			break;
		case EState.DropTiles:
			// t reaches 1 after dropTime has passed. The state also waits until no entity's
			// MovementScript is still moving, because staggered moves may still be running.
			float t = Mathf.Clamp(dropTimer / dropTime, 0f, 1f);
			bool anythingMoving = false;
			foreach(ObjectPoolScript pool in entityPools)
			{
				List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
				pooledObjects.ForEach((GameObject item) =>
				{
					if(item.GetComponent<MovementScript>().moving)
					{
						anythingMoving = true;
					}
				});
			}
			if(t >= 1f && !anythingMoving)
			{
				// CullPickups runs first, so balls and tokens next to the paddle are released
				// before CheckForGameOver scans the same cells.
				CullPickups();
				if(CheckForGameOver())
				{
					SetState(EState.Death);
				}
				else
				{
					SetState(EState.Launch);
				}
			}
			// Clamped to dropTime, so t stays at 1 while the state waits on movement.
			dropTimer = Mathf.Min(dropTimer + Time.deltaTime, dropTime);
			break;
		case EState.CreateTiles:
			// Waits until nothing is moving and every tile is back in Normal state, so new tiles
			// finish arriving before the drop starts.
			anythingMoving = false;
			foreach(ObjectPoolScript pool in entityPools)
			{
				List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
				pooledObjects.ForEach((GameObject item) =>
				{
					if(item.GetComponent<MovementScript>().moving)
					{
						anythingMoving = true;
					}
					else
					{
						TileScript tile = item.GetComponent<TileScript>();
						if(tile && tile.GetState() != TileScript.EState.Normal)
						{
							anythingMoving = true;
						}
					}
				});
			}
			if(!anythingMoving)
			{
				SetState(EState.DropTiles);
			}
			break;
		case EState.IntroIdle:
			if(GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.Normal)
				SetState(EState.CreateTiles);
			break;
		case EState.Launch:
			UpdatePaddleText();
			HandleControls();
			break;
		case EState.Play:
			int numAnts = 0;
			int numBallsMoving = GetNumberOfBalls(BallScript.EState.Moving, out numAnts);
			// Launches at most one ball per launchInterval until numBalls have gone out. numAnts
			// counts only moving balls of type Ant and caps them at maxActiveBalls.
			if(ballsLaunched < numBalls)
			{
				if(launchTime <= 0f)
				{
					if(numAnts < maxActiveBalls)
					{
						// The ball placed during Launch is fired first. Later launches take fresh
						// balls from the pool. If the pool is empty nothing fires, launchTime
						// stays at zero, and the launch is retried next frame.
						BallScript ball = launchBall;
						if(ball)
						{
							launchBall = null;
						}
						else
						{
							ball = CreateAndPositionBall();
						}
						if(ball)
						{
							ball.Launch(launchDir);
							SFXControllerScript.instance.PlaySound(fireBallSound, 0.1f, false, false);
							++ballsLaunched;
							// The local counters are raised so the end-of-round check below counts
							// the ball that just left this frame.
							++numBallsMoving;
							++numAnts;
							paddle.SetState(PaddleScript.EState.Fire);
							launchTime = launchInterval;
						}
					}
				}
				else
				{
					launchTime -= Time.deltaTime;
				}
			}
			else if(paddle.GetState() != PaddleScript.EState.Moving)
			{
				// Once every ball is out, the paddle is switched to Moving a single time.
				paddle.SetState(PaddleScript.EState.Moving);
			}
			UpdatePaddleText();
			// The round ends when all launches are done, no ball is in Moving state and the paddle
			// has stopped.
			if(ballsLaunched >= numBalls && numBallsMoving == 0 && !paddle.IsMoving())
			{
				SetState(EState.CreateTiles);
			}
			break;
		case EState.Death:
			// Death moves on only when the scene has ended and no continue is allowed. A continue
			// instead reaches Launch through ContinueGame.
			if(GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.End && !GameControllerScript.instance.IsContinueAllowed())
				SetState(EState.ClearBoard);
			break;
		case EState.ClearBoard:
			// Each call removes one entity, so the board empties one entity per frame. After it
			// returns false, ClearBoard waits until the scene is no longer in End before going to
			// IntroIdle.
			if(!ClearBoardEntity())
			{
				if(GameSceneScript.instance.GetState() != GameSceneBaseScript.EState.End)
					SetState(EState.IntroIdle);
			}
			break;
		}
	}

	private void LateUpdate()
	{
		impactCounter = 0;
	}

	/// <summary>
	/// Runs cleanup for the state being left. Leaving Play snaps the displayed count to its target
	/// and redraws it at once.
	/// </summary>
	private void ExitState(EState nextState)
	{
		switch(state)
		{
		case EState.Idle:
			break;
		case EState.Launch:
			swipe.cursorMode = SwipeDetectionScript.ECursor.Off;
			launchArrow.gameObject.SetActive(false);
			break;
		case EState.Play:
			paddleValue = paddleDestValue;
			UpdatePaddleText();
			break;
		case EState.Death:
			break;
		}
	}

	/// <summary>
	/// Gathers the active entities from all pools and sorts them by the squared distance that
	/// CalculateDistanceToTargetSqr stores. It then starts their moves nearest first, each delayed
	/// by one more stagger step. For example, dropTime 0.5 with 5 entities gives delays 0, 0.1,
	/// 0.2, 0.3 and 0.4.
	/// </summary>
	private void CalculateTileDestinations()
	{
		int numEntities = 0;
		foreach(ObjectPoolScript pool in entityPools)
		{
			numEntities += pool.size;
		}
		// Capacity is the summed pool sizes, which covers every active entity.
		List<GridEntityScript> allEntities = new List<GridEntityScript>(numEntities);
		int numActiveEntities = 0;
		foreach(ObjectPoolScript pool in entityPools)
		{
			pool.GetAllActiveObjectsList().ForEach((GameObject item) =>
			{
				allEntities.Add(item.GetComponent<GridEntityScript>());
			});
			numActiveEntities += pool.GetAllActiveObjectsList().Count;
		}
		allEntities.ForEach((GridEntityScript item) =>
		{
			item.CalculateDistanceToTargetSqr(paddlePosition);
		});
		allEntities.Sort((r1, r2) =>
		{
			return r1.distToTargetSqr.CompareTo(r2.distToTargetSqr);
		});
		float delay = 0f;
		float stagger = dropTime / numActiveEntities;
		allEntities.ForEach((GridEntityScript item) =>
		{
			item.MoveToDestination(paddlePosition, delay);
			delay += stagger;
		});
	}

	/// <summary>
	/// In IntroIdle, activates the ball once and moves it on screen over 0.5 s with an arc, a
	/// quarter turn and a scale-up. In any other state, once the ball has stopped and is still
	/// active, it sends the ball offscreen at 0.4 scale, and the callback deactivates it.
	/// activeSelf and moving keep each branch from restarting while its animation runs.
	/// </summary>
	private void UpdateIntroBall()
	{
		if(state == EState.IntroIdle)
		{
			if(!introBallRoot.activeSelf)
			{
				introBallRoot.SetActive(true);
				introBallScript.SetState(BallScript.EState.Intro);
				introBallMovement.MoveTo(introBallOnscreenPos, true, MovementScript.EMode.Time, 0.5f);
				introBallMovement.AddArcToMove(Vector3.up * 2f, MovementScript.EArcMode.Pow, 2f);
				introBallMovement.RotateTo(Quaternion.AngleAxis(90f, Vector3.up), true, MovementScript.EMode.Time, 0.1f);
				introBallMovement.ScaleTo(introBallScale, true, MovementScript.EMode.Time, 0.5f);
				introBallMovement.AddFinishedCallback(IntroBallOnScreenCallback);
				introBallRoot.GetComponent<RotateScript>().enabled = false;
			}
		}
		else
		{
			if(!introBallMovement.moving && introBallRoot.activeSelf)
			{
				introBallMovement.MoveTo(introBallOffscreenPos, true, MovementScript.EMode.Time, 0.5f);
				introBallMovement.AddArcToMove(Vector3.up * 2f, MovementScript.EArcMode.Pow, 2f);
				introBallMovement.RotateTo(Quaternion.AngleAxis(-90f, Vector3.up), true, MovementScript.EMode.Time, 0.1f);
				introBallMovement.ScaleTo(Vector3.one * 0.4f, true, MovementScript.EMode.Time, 0.5f);
				introBallMovement.AddFinishedCallback(IntroBallOffScreenCallback);
				introBallRoot.GetComponent<RotateScript>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Runs when the onscreen move ends. It sets a fixed facing and hands spinning over to
	/// RotateScript.
	/// </summary>
	private void IntroBallOnScreenCallback()
	{
		introBallMovement.localRotation = Quaternion.AngleAxis(-180f, Vector3.up);
		introBallRoot.GetComponent<RotateScript>().enabled = true;
	}

	private void IntroBallOffScreenCallback()
	{
		introBallRoot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each moving ball that has left the start zone is pulled by every active magnet and fan tile.
	/// The paddle pulls only Ant balls.
	/// </summary>
	private void ProcessGravitySources()
	{
		GravitySourceScript paddleSource = paddle.GetComponent<GravitySourceScript>();
		List<GameObject> balls = entityPools[(int)GridEntityScript.EType.Ball].GetAllActiveObjectsList();
		ObjectPoolScript[] pools = new ObjectPoolScript[]
		{
			entityPools[(int)GridEntityScript.EType.MagnetTile],
			entityPools[(int)GridEntityScript.EType.FanTile],
		};
		// Paddle gravity is applied with the first pool only, so each ball receives it once per
		// FixedUpdate.
		foreach(ObjectPoolScript pool in pools)
		{
			List<GameObject> gravityPickups = pool.GetAllActiveObjectsList();
			foreach(GameObject ballObj in balls)
			{
				BallScript ball = ballObj.GetComponent<BallScript>();
				foreach(GameObject pickupObj in gravityPickups)
				{
					GravitySourceScript pickupSource = pickupObj.GetComponent<GravitySourceScript>();
					if(ball && ball.state == BallScript.EState.Moving && ball.leftStartZone && pickupSource)
					{
						pickupSource.ApplyForce(ball.rBody);
					}
				}
				if(pool == pools[0] && paddleSource && ball.state == BallScript.EState.Moving && ball.type == BallScript.EBall.Ant && ball.leftStartZone)
				{
					paddleSource.ApplyForce(ball.rBody);
				}
			}
		}
	}
	
	/// <summary>
	/// Outside Play, the target and the shown value both equal numBalls at once. In Play, the
	/// target is the number of balls still to launch. After the last launch, it is numBalls minus
	/// the Ant count returned through the out argument. The shown value moves one step per
	/// valueChangeDuration, so going from 3 to 6 takes three steps. A value of zero or less shows
	/// blank text.
	/// </summary>
	private void UpdatePaddleText()
	{
		if(state == EState.Play)
		{
			if(ballsLaunched < numBalls)
			{
				paddleDestValue = numBalls-ballsLaunched;
			}
			else
			{
				int numBallsMoving = 0;
				GetNumberOfBalls(BallScript.EState.Moving, out numBallsMoving);
				paddleDestValue = numBalls-numBallsMoving;
			}
		}
		else
		{
			paddleValue = paddleDestValue = numBalls;
		}
		valueChangeTimer -= Time.deltaTime;
		if(valueChangeTimer <= 0f)
		{
			paddleValue += Mathf.Clamp(paddleDestValue-paddleValue, -1, 1);
			valueChangeTimer = valueChangeDuration;
		}
		paddle.SetText(paddleValue > 0 ? paddleValue.ToString() : string.Empty);
	}

	private void UpdateTileColours()
	{
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			foreach(GameObject obj in pooledObjects)
			{
				TileScript tile = obj.GetComponent<TileScript>();
				if(tile)
				{
					tile.UpdateColour();
				}
			}
		}
	}

	/// <summary>
	/// Largest tile health across all pools, never below 1 because max starts there.
	/// </summary>
	private int GetHighestTileHealth()
	{
		int max = 1;
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			foreach(GameObject obj in pooledObjects)
			{
				TileScript tile = obj.GetComponent<TileScript>();
				if(tile && tile.health > max)
				{
					max = tile.health;
				}
			}
		}
		return max;
	}

	/// <summary>
	/// The parameters shadow the fields of the same names, and SetState passes those fields in.
	/// When ignoreMultipliers is true, health is divided by healthMultiplier and rounded, so health
	/// 30 with multiplier 3 counts as 10. maxHealthPerType receives each pool's maximum, at least
	/// 1, in pool order. With no tiles at all, minHealth stays at int.MaxValue.
	/// </summary>
	private void GetHighestTileHealths(int[] minHealthPerType, int[] maxHealthPerType, out int minHealth, out int maxHealth, bool ignoreMultipliers = true)
	{
		int index = 0;
		// minHealth starts above any health, so it takes the lowest tile's.
		minHealth = int.MaxValue;
		maxHealth = 1;
		foreach(ObjectPoolScript pool in entityPools)
		{
			int min = 1;
			int max = 1;
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			foreach(GameObject obj in pooledObjects)
			{
				TileScript tile = obj.GetComponent<TileScript>();
				if(tile)
				{
					int nextMax = tile.health;
					if(ignoreMultipliers)
						nextMax = Mathf.RoundToInt(nextMax/tile.healthMultiplier);
					max = Mathf.Max(max, nextMax);
					min = Mathf.Min(min, nextMax);
					maxHealth = Mathf.Max(maxHealth, nextMax);
					minHealth = Mathf.Min(minHealth, nextMax);
				}
			}
			// index advances once per pool, so this array must be at least entityPools.Length
			// long, as Awake makes it.
			maxHealthPerType[index++] = max;
		}
	}

	/// <summary>
	/// Builds a fresh array on each call and marks the gridCell of every active entity, balls
	/// included.
	/// </summary>
	private bool[,] GetOccupiedCells()
	{
		bool[,] cellsOccupied = new bool[grid.numCells.x, grid.numCells.y];
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			foreach(GameObject obj in pooledObjects)
			{
				GridEntityScript tg = obj.GetComponent<GridEntityScript>();
				cellsOccupied[tg.gridCell.x, tg.gridCell.y] = true;
			}
		}
		return cellsOccupied;
	}

	/// <summary>
	/// Keeps cells that are free and more than 2 cells from paddlePosition on at least one axis,
	/// which means outside the 5 by 5 square around it. The kept cells are shuffled before tokens
	/// are placed.
	/// </summary>
	private void GenerateTokensInFreeCells()
	{
		bool[,] cellsOccupied = GetOccupiedCells();
		// fill array with free cells
		List<IntVector2> freeCells = new List<IntVector2>(grid.numCells.x * grid.numCells.y);
		for(int x = 0; x < grid.numCells.x; ++x)
		{
			for(int y = 0; y < grid.numCells.y; ++y)
			{
				if(!cellsOccupied[x, y])
				{
					if(Mathf.Abs(paddlePosition.y-y) > 2 || Mathf.Abs(paddlePosition.x-x) > 2)
					{
						freeCells.Add(new IntVector2(x, y));
					}
				}
			}
		}
		freeCells.Shuffle(false);
		// With fewer free cells than tokensFor100, every free cell gets a token.
		for(int i = 0; i < tokensFor100 && i < freeCells.Count; ++i)
		{
			// Tokens are created with health 1. The sound below plays even if no cell was free.
			CreateEntity(freeCells[i], 1, GridEntityScript.EType.Token);
		}
		SFXControllerScript.instance.PlaySound(break100Sound, 1f, false, false);
	}

	/// <summary>
	/// Counts every active ball in the given state.
	/// </summary>
	private int GetNumberOfBalls(BallScript.EState state, out int numAnts)
	{
		int numMoving = 0;
		numAnts = 0;
		List<GameObject> pooledObjects = entityPools[(int)GridEntityScript.EType.Ball].GetAllActiveObjectsList();
		foreach(GameObject obj in pooledObjects)
		{
			BallScript ball = obj.GetComponent<BallScript>();
			// The returned count includes every ball type in the given state. numAnts holds only
			// type Ant.
			if(ball.state == state)
			{
				++numMoving;
				if(ball.type == BallScript.EBall.Ant)
				{
					++numAnts;
				}
			}
		}
		return numMoving;
	}

	/// <summary>
	/// Any non-ball entity inside the 3 by 3 square around paddlePosition ends the game. The loop
	/// does not stop at the first hit, so every such tile gets AttackPlayer.
	/// </summary>
	private bool CheckForGameOver()
	{
		bool gameOver = false;
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			foreach(GameObject obj in pooledObjects)
			{
				GridEntityScript tg = obj.GetComponent<GridEntityScript>();
				if(tg.type != GridEntityScript.EType.Ball)
				{
					if(Mathf.Abs(paddlePosition.y-tg.gridCell.y) <= 1)
					{
						if(Mathf.Abs(paddlePosition.x-tg.gridCell.x) <= 1)
						{
							TileScript tile = obj.GetComponent<TileScript>();
							if(tile)
							{
								tile.AttackPlayer();
							}
							gameOver = true;
						}
					}
				}
			}
		}
		return gameOver;
	}

	/// <summary>
	/// Acts on the first entity that is not already dying: a tile gets Eliminate, and any other
	/// entity is released directly. Returns true after that one action, and false when only dying
	/// tiles remain or the board is empty.
	/// </summary>
	private bool ClearBoardEntity()
	{
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledEntities = pool.GetAllActiveObjectsList();
			for(int i = 0; i < pooledEntities.Count; ++i)
			{
				GameObject obj = pooledEntities[i];
				GridEntityScript tg = obj.GetComponent<GridEntityScript>();
				TileScript tile = obj.GetComponent<TileScript>();
				if(tile)
				{
					if(tile.GetState() != TileScript.EState.Dying)
					{
						tile.Eliminate();
						return true;
					}
				}
				else
				{
					tg.Release();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Releases balls and tokens inside the 3 by 3 square around paddlePosition. Each list is
	/// walked from the end, so removals during the walk would not skip entries.
	/// </summary>
	private void CullPickups()
	{
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			for(int i = pooledObjects.Count-1; i >= 0; --i)
			{
				GameObject obj = pooledObjects[i];
				GridEntityScript tg = obj.GetComponent<GridEntityScript>();
				if(tg.type == GridEntityScript.EType.Ball || tg.type == GridEntityScript.EType.Token)
				{
					if(Mathf.Abs(paddlePosition.y-tg.gridCell.y) <= 1)
					{
						if(Mathf.Abs(paddlePosition.x-tg.gridCell.x) <= 1)
						{
							if(tg.type == GridEntityScript.EType.Ball)
							{
								// Adds the collected ball to numBalls for later rounds.
								CollectedBall();
							}
							tg.Release();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while paused. While a vector swipe is held, the arrow and the launch direction
	/// follow it. Releasing mouse button 0 enters Play. Without a swipe, the arrow is redrawn at
	/// length 1 along the current launchDir.
	/// </summary>
	private void HandleControls()
	{
		if(GameControllerScript.instance.IsPaused())
			return;
		if(swipe.lastSwipeVector.magnitude > 0f && swipe.lastSwipeDirection == SwipeDetectionScript.ESwipe.Vector)
		{
			// The swipe is negated, so the ball goes opposite the drag. This local shadows the
			// field, and the field is set from the arrow afterwards.
			Vector3 launchDir = GetWorldPlaneDirFromViewport(-swipe.lastSwipeVector);
			launchArrow.SetArrow(launchDir, arrowMinLength+(swipe.lastSwipeVector.magnitude*arrowLengthMultiplier), false);
			this.launchDir = launchArrow.GetArrowDirection();
			launchPosition = paddle.transform.localPosition;
			launchArrow.SetPosition(launchBall ? launchBall.transform.localPosition : launchPosition);
			if(launchBall)
			{
				UpdateLaunchBallPosition(launchBall);
			}
			if(!Input.GetMouseButton(0))
			{
				// start bouncy balls
				SetState(EState.Play);
			}
		}
		else
		{
			launchArrow.SetArrow(launchDir, 1f, false);
		}
	}

	/// <summary>
	/// Casts rays through the given viewport point and the viewport origin onto the plane through
	/// this transform with its up axis as normal. It returns their difference, flattened to y = 0
	/// and normalised, so the result is a direction, not a position.
	/// </summary>
	private Vector3 GetWorldPlaneDirFromViewport(Vector2 viewport)
	{
		Vector3 a = Vector3Ext.GetPointOnPlaneFromRay(new Plane(transform.up, transform.position), Camera.main.ViewportPointToRay(viewport));
		Vector3 b = Vector3Ext.GetPointOnPlaneFromRay(new Plane(transform.up, transform.position), Camera.main.ViewportPointToRay(Vector3.zero));
		Vector3 outVec = a-b;
		outVec.y = 0f;
		return outVec.normalized;
	}

	public void BallHitBottomWall(BallScript ball) 
	{
		if(ball.state != BallScript.EState.Pickup && firstImpactWithBottom)
		{
			firstImpactPosition = ball.transform.localPosition;
			firstImpactWithBottom = false;
		}
	}

	/// <summary>
	/// The counter rises on every call, and only the first call after LateUpdate zeroes it returns
	/// true.
	/// </summary>
	public bool CanPlayImpact()
	{
		if(impactCounter++ == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when the ball pool has no free object. Otherwise it resets the ball with this
	/// controller and pool and parents it to the grid.
	/// </summary>
	private BallScript CreateBall()
	{
		ObjectPoolScript pool = entityPools[(int)GridEntityScript.EType.Ball];
		GameObject ballObj = pool.GetFreeObject(false);
		if(!ballObj)
		{
			return null;
		}
		BallScript ball = ballObj.GetComponent<BallScript>();
		ball.Reset(this, pool);
		ball.transform.SetParent(grid.transform);
		return ball;
	}

	private BallScript CreateAndPositionBall()
	{
		BallScript ball = CreateBall();
		if(!ball)
		{
			return null;
		}
		UpdateLaunchBallPosition(ball);
		return ball;

	}

	/// <summary>
	/// Raises the ball by its radius times its y scale so it rests on the launch point. For
	/// example, radius 0.5 at scale 2 sits 1 unit up. The ball is also turned to face along
	/// launchDir.
	/// </summary>
	private void UpdateLaunchBallPosition(BallScript ball)
	{
		Vector3 ballPos = launchPosition;
		ballPos += Vector3.up * (ball.sphere.radius*ball.transform.localScale.y);
		ball.SetLocalPosition(ballPos);
		ball.transform.localRotation = Quaternion.LookRotation(launchDir);
	}

	private Vector3 GetTouchLineStartPosition()
	{
		return new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// Blends the difficulty arrays, picks a spawn direction and an entity count, then fills
	/// shuffled cells along the chosen edge rows. Per-row minimums are filled first, and per-row
	/// maximums switch types off. Tokens are scattered when health hits a multiple of 100.
	/// </summary>
	private void CreateNewTiles()
	{
		float[] curEntityTypePerRowMin = MathfExt.ArrayLerp(easyEntityTypePerRowMin, hardEntityTypePerRowMin, GameSceneScript.instance.Difficulty());
		float[] curEntityTypePerRowMax = MathfExt.ArrayLerp(easyEntityTypePerRowMax, hardEntityTypePerRowMax, GameSceneScript.instance.Difficulty());
		float[] curEntityTypeWeight = MathfExt.ArrayLerp(easyEntityTypeWeight, hardEntityTypeWeight, GameSceneScript.instance.Difficulty());
		float[] curNumberOfEntitiesPerRowWeights = MathfExt.ArrayLerp(easyNumberOfEntitiesPerRowWeights, hardNumberOfEntitiesPerRowWeights, GameSceneScript.instance.Difficulty());
		float[] curSpawnDirectionWeights = MathfExt.ArrayLerp(easySpawnDirectionWeights, hardSpawnDirectionWeights, GameSceneScript.instance.Difficulty());
		
		ESpawnDirection spawnDirection = (ESpawnDirection)RandomExt.WeightedRange(curSpawnDirectionWeights);
		int[] numEntitiesAddedPerType = new int[easyEntityTypeWeight.Length];
		System.Array.Clear(numEntitiesAddedPerType, 0, numEntitiesAddedPerType.Length);
		int numEntitiesToCreate = RandomExt.WeightedRange(curNumberOfEntitiesPerRowWeights);
		// The candidates are numCells.x cells for Top or Bottom, or twice that for Both. The count
		// to create is capped at this number below.
		List<IntVector2> possiblePositions = new List<IntVector2>(grid.numCells.x*2);
		for(int gCellX = 0; gCellX < grid.numCells.x; ++gCellX)
		{
			if(spawnDirection == ESpawnDirection.Bottom || spawnDirection == ESpawnDirection.Both)
			{
				possiblePositions.Add(new IntVector2(gCellX, 0));
			}
			if(spawnDirection == ESpawnDirection.Top || spawnDirection == ESpawnDirection.Both)
			{
				possiblePositions.Add(new IntVector2(gCellX, grid.numCells.y-1));
			}
		}
		possiblePositions.Shuffle(false);
		for(int i = 0; i < curEntityTypeWeight.Length; ++i)
		{
			if(entityTypeAvailableFrom[i] > newTileHealth)
			{
				curEntityTypeWeight[i] = 0f;
			}
		}
		numEntitiesToCreate = Mathf.Min(numEntitiesToCreate, possiblePositions.Count);
		for(int i = 0; i < numEntitiesToCreate; ++i)
		{
			int entityIndex = RandomExt.WeightedRange(curEntityTypeWeight);
			// Any unlocked type whose rounded remaining minimum is above 0 overrides the weighted
			// pick, and that minimum drops by one. For example, all-unlocked minimums {2,0,1} give
			// types 0, 0 and 2 for the first three entities.
			for(int j = 0; j < curEntityTypePerRowMin.Length; ++j)
			{
				if(entityTypeAvailableFrom[j] <= newTileHealth &&
				   Mathf.RoundToInt(curEntityTypePerRowMin[j]) > 0)
				{
					entityIndex = j;
					curEntityTypePerRowMin[j]--;
					break;
				}
			}
			++numEntitiesAddedPerType[entityIndex];
			// Once a type reaches its rounded per-row maximum, its weight is zero for the rest of
			// this row.
			if(numEntitiesAddedPerType[entityIndex] >= Mathf.RoundToInt(curEntityTypePerRowMax[entityIndex]))
			{
				curEntityTypeWeight[entityIndex] = 0;
			}
			// A seed bomb replaces the edge cell with a free interior cell away from the paddle.
			// If there is none, this iteration creates nothing.
			if(entityIndex == (int)GridEntityScript.EType.SeedBombTile)
			{
				IntVector2 bombPos;
				if(GetPositionForSeedBomb(out bombPos))
				{
					possiblePositions[i] = bombPos;
				}
				else
				{
					// no free spaces, don't create seed bomb
					continue;
				}
			}
			CreateEntity(possiblePositions[i], newTileHealth, (GridEntityScript.EType)entityIndex);
		}
		// Checked before SetState increments newTileHealth, so the token burst follows the rows
		// made at health 100, 200 and so on.
		if(newTileHealth % 100 == 0)
		{
			GenerateTokensInFreeCells();
			GameSceneScript.instance.ResetContinue();
		}
	}

	/// <summary>
	/// Chooses uniformly among free cells that are more than 1 cell from paddlePosition on both
	/// axes and not on the first or last row. It returns false with (0, 0) when no cell qualifies.
	/// </summary>
	private bool GetPositionForSeedBomb(out IntVector2 position)
	{
		bool[,] cellsOccupied = GetOccupiedCells();
		List<IntVector2> freeCells = new List<IntVector2>(grid.numCells.x * grid.numCells.y);
		for(int x = 0; x < grid.numCells.x; ++x)
		{
			for(int y = 0; y < grid.numCells.y; ++y)
			{
				if(!cellsOccupied[x, y] && 
				   (Mathf.Abs(x-paddlePosition.x) > 1) &&
				   (Mathf.Abs(y-paddlePosition.y) > 1) && 
				   (y > 0 && y < grid.numCells.y-1))
				{
					freeCells.Add(new IntVector2(x, y));
				}
			}
		}
		if(freeCells.Count == 0)
		{
			position = new IntVector2(0, 0);
			return false;
		}
		position = freeCells[Random.Range(0, freeCells.Count)];
		return true;
	}

	/// <summary>
	/// Creates nothing when cellsOccupied marks the cell or the pool has no free object. Balls
	/// become pickups and ignore health, tiles take the given health, and other entities are just
	/// reset. Each one jumps in facing forward if it lands below the paddle row, otherwise back.
	/// </summary>
	private void CreateEntity(IntVector2 position, int health, GridEntityScript.EType type)
	{
		if(cellsOccupied[position.x, position.y])
			return;
		if(type == GridEntityScript.EType.Ball)
		{
			BallScript ball = CreateBall();
			if(!ball)
				return;
			ball.MakePickup();
			ball.entity.JumpOntoGrid(position, (position.y < paddlePosition.y) ? Vector3.forward : Vector3.back);
		}
		else
		{
			ObjectPoolScript pool = entityPools[(int)type];
			GameObject newGridEntity = pool.GetFreeObject(false);
			if(!newGridEntity)
				return;
			TileScript tile = newGridEntity.GetComponent<TileScript>();
			if(tile)
			{
				tile.Reset(this, pool, health);
				tile.entity.JumpOntoGrid(position, (position.y < paddlePosition.y) ? Vector3.forward : Vector3.back);
			}
			else
			{
				GridEntityScript gridEntity = newGridEntity.GetComponent<GridEntityScript>();
				gridEntity.Reset(this, pool);
				gridEntity.JumpOntoGrid(position, (position.y < paddlePosition.y) ? Vector3.forward : Vector3.back);
			}

		}
	}

	/// <summary>
	/// Forces Death from any state except Death and ClearBoard, so repeated calls do not trigger
	/// game over again.
	/// </summary>
	public void EndGame()
	{
		switch(state)
		{
		case EState.Death:
		case EState.ClearBoard:
			break;
		default:
			SetState(EState.Death);
			break;
		}
	}

	public void CollectedToken()
	{
		GameSceneScript.instance.GenerateToken(Vector3.zero, "BONUS");
	}

	public void CollectedBall()
	{
		++numBalls;
		++ballsLaunched;
	}

	/// <summary>
	/// Releases every entity within rowsToClearOnContinue cells of paddlePosition on both axes,
	/// then goes straight to Launch without adding a new row.
	/// </summary>
	public void ContinueGame()
	{
		foreach(ObjectPoolScript pool in entityPools)
		{
			List<GameObject> pooledObjects = pool.GetAllActiveObjectsList();
			for(int i = pooledObjects.Count-1; i >= 0; --i)
			{
				GameObject obj = pooledObjects[i];
				GridEntityScript tg = obj.GetComponent<GridEntityScript>();
				if(Mathf.Abs(paddlePosition.y-tg.gridCell.y) <= rowsToClearOnContinue)
				{
					if(Mathf.Abs(paddlePosition.x-tg.gridCell.x) <= rowsToClearOnContinue)
					{
						tg.Release();
					}
				}
			}
		}
		SetState(EState.Launch);
	}

	public bool IsInPlay()
	{
		return state == EState.Play;
	}

	public void SetShopItem(GameSceneScript.EShopItem shopItem)
	{
	}

	/// <summary>
	/// Restores the ball count and the start health, seeds both per-type health arrays with the
	/// start health, and enters ClearBoard. ClearBoard empties the board and moves to IntroIdle
	/// once the scene leaves End.
	/// </summary>
	public void Reset()
	{
		numBalls = startNumBalls;
		paddleDestValue = paddleValue = numBalls;
		this.newTileHealth = startTileHealth;
		for(int i = 0; i < maxHealthPerType.Length; ++i)
		{
			maxHealthPerType[i] = newTileHealth;
		}
		for(int i = 0; i < minHealthPerType.Length; ++i)
		{
			minHealthPerType[i] = newTileHealth;
		}
		valueChangeTimer = 0f;
		firstImpactPosition.x = 0f;
		SetState(EState.ClearBoard);
	}

	public int GetMinHealth()
	{
		return minHealth;
	}

	public int GetMaxHealth()
	{
		return maxHealth;
	}

	public EState GetState()
	{
		return state;
	}

}
