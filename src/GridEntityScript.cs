using UnityEngine;

/// <summary>
/// Something that sits in one grid cell, keeps the shared occupancy map in step with where it is,
/// and hops one cell at a time toward a target.
/// </summary>
public class GridEntityScript : MonoBehaviour {

	public enum EType
	{
		Ball,
		Token,
		NormalTile,
		SpinnerTile,
		PyramidTile,
		CylinderTile,
		MagnetTile,
		FanTile,
		DiamondTile,
		SeedBombTile,
	};

	public EType type;

	public IntVector2 gridCell { get; private set; }

	public Vector3 gridCellPositionOffset;

	public bool faceDirection;

	public float jumpHeight;

	[HideInInspector]
	public float distToTargetSqr;

	ObjectPoolScript pool;
	GridControllerScript gridController;

	IntVector2 destCell;

	bool onGrid = false;

	public bool enableDropping = true;

	public float turnSpeed = 360;

	MovementScript movement;

	void Awake()
	{
		movement = GetComponent<MovementScript>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The occupied cell is freed only while on the grid, so calling this twice does not clear a
	/// cell that another entity has since taken. Mid-hop the held cell is the destination.
	/// </summary>
	public void Release()
	{
		pool.ReleaseObject(gameObject);
		if (onGrid)
		{
			gridController.cellsOccupied[destCell.x, destCell.y] = false;
		}
		onGrid = false;
	}

	/// <summary>
	/// The entity starts 5 units outward from the grid centre and 2 up, then arcs down onto the
	/// cell over half a second.
	/// </summary>
	public void JumpOntoGrid(IntVector2 cellPos, Vector3 direction)
	{
		if (onGrid)
		{
			gridController.cellsOccupied[gridCell.x, gridCell.y] = false;
		}

		gridCell = cellPos;
		destCell = cellPos;

		Vector3 pos = gridController.grid.GetCellPosition(gridCell) + gridCellPositionOffset;
		Vector3 dir = pos.normalized * 5;
		dir.y = 2;

		movement.localPosition = pos + dir;
		movement.MoveTo(pos, true, MovementScript.EMode.Time, 0.5f);
		movement.AddArcToMove(Vector3.up * 4, MovementScript.EArcMode.Pow, 2);
		movement.AddFinishedCallback(MoveFinished);
		SendMessage("MoveStart", SendMessageOptions.DontRequireReceiver);

		transform.localRotation = Quaternion.LookRotation(direction);

		// The destination cell is marked straight away, before the hop lands, so no other entity
		// picks it meanwhile.
		gridController.cellsOccupied[gridCell.x, gridCell.y] = true;
		onGrid = true;
	}	

	public void SetGridCell(IntVector2 cellPos, Vector3 direction)
	{
		// The held cell is destCell: a finished hop already freed the cell it left, which another
		// entity may have taken since.
		if (onGrid)
		{
			gridController.cellsOccupied[destCell.x, destCell.y] = false;
		}

		gridCell = cellPos;
		destCell = cellPos;

		movement.localPosition = gridController.grid.GetCellPosition(gridCell) + gridCellPositionOffset;

		if (faceDirection)
		{
			transform.localRotation = Quaternion.LookRotation(direction);
		}		

		gridController.cellsOccupied[gridCell.x, gridCell.y] = true;
		onGrid = true;
	}	

	public void CalculateDistanceToTargetSqr(IntVector2 target)
	{
		// IntVector2 subtraction turns into a Vector3 here, so this is the squared cell distance,
		// e.g. a gap of (3,4) gives 25.
		distToTargetSqr = Vector3.SqrMagnitude(target - gridCell);
	}


	/// <summary>
	/// Steps at most one cell. The neighbour cells are read from cellsOccupied without a bounds
	/// check, so the entity must not be on the grid edge in a direction it would step toward.
	/// </summary>
	public void MoveToDestination(IntVector2 target, float delay)
	{
		// An entity already on the target stays.
		if (!enableDropping || target.Equals(gridCell))
		{
			return;
		}

		// Determine which way we want to move.
		IntVector2 dif = target - gridCell; 

		// Calculate the dest cell!
		destCell = gridCell;

		// X
		IntVector2 xCell = gridCell;
		// When dif.x is 0 this still checks the cell at x-1. That matters only when Y is blocked,
		// and then the entity steps sideways.
		xCell.x += dif.x > 0 ? 1 : -1;

		// Y
		IntVector2 yCell = gridCell;
		yCell.y += dif.y > 0 ? 1 : -1;

		// Check if cells are occupied
		bool xOccupied = gridController.cellsOccupied[xCell.x, xCell.y];
		bool yOccupied = gridController.cellsOccupied[yCell.x, yCell.y];

		// Move on X if Y is blocked or X is the larger distance, otherwise fall back to Y.
		if ((yOccupied || Mathf.Abs(dif.x) > Mathf.Abs(dif.y)) && !xOccupied)
		{
			destCell = xCell;
		}
		else if (!yOccupied)
		{
			destCell = yCell;
		}

		// Set current cell to unoccupied.
		gridController.cellsOccupied[gridCell.x, gridCell.y] = false;

		// Set destination cell to occupied.
		gridController.cellsOccupied[destCell.x, destCell.y] = true;

		// Actually move
		if (!destCell.Equals(gridCell))
		{
			Vector3 dir = destCell - gridCell;
			// Grid cells run along x and y, but the world is x and z, so y moves into z and the
			// facing stays level.
			dir.z = dir.y;
			dir.y = 0;

			movement.MoveTo(gridController.grid.GetCellPosition(destCell) + gridCellPositionOffset, true, MovementScript.EMode.Time, gridController.dropTime, delay);
			movement.AddArcToMove(Vector3.up * jumpHeight, MovementScript.EArcMode.Pow, 2);

			if (faceDirection)
			{
				movement.RotateTo(Quaternion.LookRotation(dir, Vector3.up), true, MovementScript.EMode.Time, gridController.dropTime * 0.5f, delay);
			}
			movement.AddFinishedCallback(MoveFinished);
			SendMessage("MoveStart", SendMessageOptions.DontRequireReceiver);
		}
		
	}

	/// <summary>
	/// The hop is over, so destCell becomes gridCell. If the entity did not move, it keeps its
	/// current facing, because LookRotation of a zero vector is not valid.
	/// </summary>
	public void MoveFinished()
	{
		IntVector2 dif = destCell - gridCell;

		Vector3 rotation = dif;
		rotation.z = rotation.y;
		rotation.y = 0;

		if (faceDirection && !dif.Equals(new IntVector2(0, 0)))
		{
			SetGridCell(destCell, rotation);
		}
		else
		{
			SetGridCell(destCell, transform.forward);
		}
		SendMessage("MoveEnd", SendMessageOptions.DontRequireReceiver);
	}

	public void CancelAllMovement()
	{
		movement.CancelAllMovement();
	}

	/// <summary>
	/// Earlier movement is cancelled before the grid and pool are replaced, so the pool can hand
	/// the object out again without an old finished callback firing.
	/// </summary>
	public void Reset(GridControllerScript fromGrid, ObjectPoolScript fromPool)
	{
		CancelAllMovement();

		gridController = fromGrid;
		pool = fromPool;
	}
}
