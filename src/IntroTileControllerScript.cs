/*
 * Cycles one intro tile on and off screen while the grid controller reports IntroIdle. After a
 * randomised wait offscreen the tile hops on along an arc, waits another randomised time and then
 * hops back off. The child MovementScript carries the position, and the child TileScript is set to
 * Jump for each hop and to Normal on arrival. Update reads the grid state into playing each frame
 * and then advances the state machine; the two Moving states end only through the movement
 * finished callbacks.
 */
using UnityEngine;

public class IntroTileControllerScript : MonoBehaviour {

	MovementScript movement;
	TileScript tile;

	public float timeOnScreen = 2;
	public float timeOnScreenVariance = 1;
	public float timeOffScreen = 2;
	public float timeOffScreenVariance = 1;
	
	public float height = 2;

	public float jumpDist = 10;

	public float moveTime = 0.5f;

	public bool playing;

	Vector3 onScreenPosition;
	Vector3 offScreenPosition;

	EState state;
	enum EState
	{
		Onscreen = 0,
		MovingOn,
		MovingOff,
		Offscreen,
	}


	float timer;

	void Awake()
	{
		movement = GetComponentInChildren<MovementScript>();
		tile = GetComponentInChildren<TileScript>();

		// Both positions come from the child's starting local position, so its scene placement is
		// the onscreen spot and the offscreen spot lies jumpDist along +Z from it.
		onScreenPosition = movement.localPosition;
		offScreenPosition = movement.localPosition + Vector3.forward * jumpDist;

	}

	// Use this for initialization
	void Start () {

		tile.UpdateColour();

		SetState(EState.Offscreen);
	
	}
	
	// Update is called once per frame
	void Update () {

		playing = GameSceneScript.instance.gridController.GetState() == GridControllerScript.EState.IntroIdle;

		UpdateState();		
	}

	void SetState(EState newState)
	{
		switch (newState)
		{
			case EState.Onscreen:
				movement.gameObject.SetActive(true);
				movement.localPosition = onScreenPosition;
				// The wait is drawn once on entry. Example: timeOnScreen 2 and variance 1 give a
				// value between 1 and 3 seconds.
				timer = timeOnScreen + Random.Range(-timeOnScreenVariance, timeOnScreenVariance);
				tile.SetState(TileScript.EState.Normal);
				break;

			case EState.Offscreen:
				// Offscreen the child is deactivated, and MovingOn reactivates it before the hop
				// starts.
				movement.gameObject.SetActive(false);
				movement.localPosition = offScreenPosition;
				timer = timeOffScreen + Random.Range(-timeOffScreenVariance, timeOffScreenVariance);
				break;

			case EState.MovingOn:
				movement.gameObject.SetActive(true);
				movement.MoveTo(onScreenPosition, true, MovementScript.EMode.SmoothStepTime, moveTime);
				movement.AddArcToMove(Vector3.up * height, MovementScript.EArcMode.Pow);
				movement.AddFinishedCallback(FinishedMovingOn);
				tile.SetState(TileScript.EState.Jump);
				break;

			case EState.MovingOff:
				// This state is also entered from MovingOn when playing stops, so the hop off can
				// begin partway through the hop on.
				movement.MoveTo(offScreenPosition, true, MovementScript.EMode.SmoothStepTime, moveTime);
				movement.AddArcToMove(Vector3.up * height, MovementScript.EArcMode.Pow);
				movement.AddFinishedCallback(FinishedMovingOff);
				tile.SetState(TileScript.EState.Jump);
				break;
		}

		state = newState;
	}

	void UpdateState()
	{
		switch (state)
		{

			case EState.MovingOn:
				if (!playing)
				{
					SetState(EState.MovingOff);
				}
				break;

			case EState.Onscreen:
				// Once the intro stops being idle, an onscreen tile leaves at once instead of
				// waiting out its timer.
				if (!playing)
				{
					SetState(EState.MovingOff);
				}
				else
				{
					timer -= Time.deltaTime;

					if (timer < 0)
					{
						SetState(EState.MovingOff);
					}
				}
				break;


			case EState.Offscreen:

				// The offscreen timer runs down only while playing, so the tile stays hidden
				// whenever the intro is not idle. MovingOff has no case here and always finishes
				// through FinishedMovingOff.
				if (playing)
				{
					timer -= Time.deltaTime;

					if (timer < 0)
					{
						SetState(EState.MovingOn);
					}
				}
				break;
				

		}
		
	}

	void FinishedMovingOn()
	{
		SetState(EState.Onscreen);
	}

	void FinishedMovingOff()
	{
		SetState(EState.Offscreen);
	}
}
