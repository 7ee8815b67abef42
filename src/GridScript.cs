/*
 * Lays out a rectangular grid of cells centred on this object's local origin in the XZ plane,
 * sizes and places six box walls around it, and turns cell indices into local positions. Awake
 * works out the centre of cell (0,0) and builds the walls, so GetCellPosition and gridOuterBounds
 * give meaningful values only after Awake has run. Each frame Update draws the cell outlines as
 * debug lines.
 */
using UnityEngine;

public class GridScript : MonoBehaviour {

	public Vector2 cellSize;

	public float gridHeight = 1;

	public IntVector2 numCells;

	public float touchLineOffset = 0.5f;

	public Bounds gridOuterBounds { get; private set; }

	public GameObject floor;
	public GameObject ceiling;
	public GameObject leftWall;
	public GameObject rightWall;
	public GameObject topWall;
	public GameObject bottomWall;

	public GameObject floorModel;

	Vector2 cellZeroPosition;

	void Awake()
	{
		// The centre of cell (0,0), placed so the whole grid is centred on the origin. Example:
		// numCells.x = 4 and cellSize.x = 2 give -(3 * 2 * 0.5) = -3, so cell centres along X fall
		// at -3, -1, 1 and 3.
		cellZeroPosition = new Vector2(-(numCells.x - 1) * cellSize.x * 0.5f, -(numCells.y - 1) * cellSize.y * 0.5f);

		SetupCollisionWalls();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		DrawGrid();
	}

	void SetupCollisionWalls()
	{
		// Floor and ceiling are two units larger than the cell area so they reach under the
		// one-unit-thick side walls. They also stretch by touchLineOffset toward -Z, and the
		// -touchLineOffset * 0.5 shift keeps that extra strip on the -Z side only.
		floor.transform.localScale = new Vector3(cellSize.x * numCells.x + 2, 1, cellSize.y * numCells.y + 2 + touchLineOffset);
		floor.transform.localPosition = new Vector3(0, -0.5f, -touchLineOffset * 0.5f);

		floorModel.transform.localScale = new Vector3(cellSize.x * numCells.x, 1, cellSize.y * numCells.y);

		ceiling.transform.localScale = new Vector3(cellSize.x * numCells.x + 2, 1, cellSize.y * numCells.y + 2 + touchLineOffset);
		ceiling.transform.localPosition = new Vector3(0, 0.5f + gridHeight, -touchLineOffset * 0.5f);

		leftWall.transform.localScale = new Vector3(1, gridHeight, cellSize.y * numCells.y + 2 + touchLineOffset);
		// The side walls are one unit thick and sit half a unit outside the cell area, so their
		// inner faces line up with the grid edges.
		leftWall.transform.localPosition = new Vector3(-cellSize.x * numCells.x * 0.5f - 0.5f, gridHeight * 0.5f, -touchLineOffset * 0.5f);

		rightWall.transform.localScale = new Vector3(1, gridHeight, cellSize.y * numCells.y + 2 + touchLineOffset);
		rightWall.transform.localPosition = new Vector3(cellSize.x * numCells.x * 0.5f + 0.5f, gridHeight * 0.5f, -touchLineOffset * 0.5f);

		topWall.transform.localScale = new Vector3(cellSize.x * numCells.x, gridHeight, 1);
		topWall.transform.localPosition = new Vector3(0, gridHeight * 0.5f, cellSize.y * numCells.y * 0.5f + 0.5f);
		
		bottomWall.transform.localScale = new Vector3(cellSize.x * numCells.x, gridHeight, 1);
		// The bottom wall is pushed back by touchLineOffset, leaving an open strip between the
		// nearest cell row and the wall.
		bottomWall.transform.localPosition = new Vector3(0, gridHeight * 0.5f, -cellSize.y * numCells.y * 0.5f - 0.5f - touchLineOffset);

		// The outer bounds are the union of the six colliders' bounds, read after the transforms
		// above have been set.
		Bounds outerBounds = new Bounds(floor.GetComponent<BoxCollider>().bounds.center, floor.GetComponent<BoxCollider>().bounds.size);
		outerBounds.Encapsulate(ceiling.GetComponent<BoxCollider>().bounds);
		outerBounds.Encapsulate(leftWall.GetComponent<BoxCollider>().bounds);
		outerBounds.Encapsulate(rightWall.GetComponent<BoxCollider>().bounds);
		outerBounds.Encapsulate(topWall.GetComponent<BoxCollider>().bounds);
		outerBounds.Encapsulate(bottomWall.GetComponent<BoxCollider>().bounds);
		gridOuterBounds = outerBounds;
	}

	public Vector3 GetCellPosition(IntVector2 cell)
	{
		// Y is always 0; callers add their own offsets. Example: numCells (4,4) and cellSize (2,2)
		// put cell (1,0) at (-3 + 2, 0, -3 + 0) = (-1, 0, -3).
		return new Vector3(cellZeroPosition.x + cell.x * cellSize.x, 0, cellZeroPosition.y + cell.y * cellSize.y);
	}


	void DrawGrid()
	{
		// Lines start at the outer corner of cell (0,0), half a cell below and left of its centre.
		// The first loop draws numCells.y + 1 lines along X and the second draws numCells.x + 1
		// lines along Z, so a 4x4 grid gets 5 lines each way.
		Vector3 lineStart = new Vector3(cellZeroPosition.x - cellSize.x * 0.5f, 0, cellZeroPosition.y - cellSize.y * 0.5f);
		Vector3 end = lineStart + new Vector3(cellSize.x * numCells.x, 0, 0);
		Vector3 interval = new Vector3(0, 0, cellSize.y);

		for (int i = 0; i < numCells.y + 1; i++)
		{
			Debug.DrawLine(lineStart + interval * i, end + interval * i);
		}

		end = lineStart + new Vector3(0, 0, cellSize.y * numCells.y);
		interval = new Vector3(cellSize.x, 0, 0);

		for (int i = 0; i < numCells.x + 1; i++)
		{
			Debug.DrawLine(lineStart + interval * i, end + interval * i);
		}
	}
}
