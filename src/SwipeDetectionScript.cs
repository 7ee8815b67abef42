/*
 * Turns mouse-button presses into swipe results once per frame, and the public properties show the
 * previous frame's result. Update first copies the values computed last frame into the last*
 * properties and isPressed, then UpdateControls computes new ones. A press starts only while
 * GameControllerScript reports the game interactive, and its start is recorded in viewport
 * coordinates. CalculateSwipe then judges the swipe either on release or on every frame the button
 * is held.
 */
using UnityEngine;

public partial class SwipeDetectionScript : MonoBehaviour 
{
	public enum ECursor
	{
		Off,
		StartPos,
	}

	/// <summary>
	/// True judges the swipe once on button release. False judges it every frame while the button
	/// is held.
	/// </summary>
	public bool detectOnRelease = false;

    [Range(0, 1f)]
    [Tooltip("Percentage of screen area")]
    public float mouseMoveForSwipe = 0.1f;

    public bool normaliseDirection = true;

	public bool detectLeft = false;
	public bool detectRight = false;
	public bool detectUp = false;
	public bool detectDown = false;

    /// <summary>
    /// In held mode, keeps judging after a non-None result. In release mode, keeps waitForSwipe set
    /// after the release.
    /// </summary>
    [Tooltip("Do you want to continue updating after swipe detected")]
	public bool continuousDetection = false;

	public bool enableCursorControl = false;

	/// <summary>
	/// Applied only when enableCursorControl is on and GameControllerScript has an nguiCamera.
	/// </summary>
	public ECursor cursorMode;

	public enum ESwipe
	{
		/// <summary>
		/// no swipe
		/// </summary>
	    None,
		/// <summary>
		/// the x axis
		/// </summary>
	    Left,
		/// <summary>
		/// the x axis
		/// </summary>
	    Right,
		/// <summary>
		/// the y axis
		/// </summary>
	    Up,
		/// <summary>
		/// the y axis
		/// </summary>
	    Down,
	    Vector
	}

    /// <summary>
    /// Lags one frame behind detection, because Update copies it before computing the new value.
    /// </summary>
    public ESwipe lastSwipeDirection { get; private set; }
    private ESwipe swipeDirection;

    public float lastSwipeSpeed { get; private set; }
    private float swipeSpeed;

    public Vector2 lastSwipeVector { get; private set; }
    private Vector2 swipeVector;

    public bool isPressed { get; private set; }


    private Vector3 mouseStart;
    private bool waitForSwipe;

    private float pressDuration = 0.0f;

	//////////////////////////////////////////////////////////////////
	void Start()
	{
	}

	//////////////////////////////////////////////////////////////////
	void Update()
	{
        lastSwipeDirection = swipeDirection;
        lastSwipeSpeed = swipeSpeed;
        lastSwipeVector = swipeVector;
        // Reports whether a press was pending at the end of the previous frame.
        isPressed = waitForSwipe;

        swipeDirection = UpdateControls(out swipeSpeed, out swipeVector);
	}

    //////////////////////////////////////////////////////////////////
    private ESwipe UpdateControls(out float speed, out Vector2 direction)
    {
		if(waitForSwipe == true)
		{
			// Counts scaled time since the press began, and a new press resets it.
			pressDuration += Time.deltaTime;
		}

		bool gameInteractive = GameControllerScript.instance && GameControllerScript.instance.IsGameInteractive();

        // A press made while the game is not interactive never starts a swipe.
        if (Input.GetMouseButtonDown(0) && gameInteractive == true)
		{
			mouseStart = Camera.main.ScreenToViewportPoint(Input.mousePosition);
			waitForSwipe = true;
			pressDuration = 0.0f;
		}
		
		if(enableCursorControl == true && GameControllerScript.instance && GameControllerScript.instance.nguiCamera)
		{
			switch(cursorMode)
			{
				case ECursor.Off:
				{
					GameControllerScript.instance.globalPanelScript.ShowCursor(false);
					break;
				}
				case ECursor.StartPos:
				{
					GameControllerScript.instance.globalPanelScript.ShowCursor(waitForSwipe);
					// Draws the cursor at the press start by converting viewport to screen
					// coordinates, then to the NGUI camera's world space.
					GameControllerScript.instance.globalPanelScript.SetCursorPosition(GameControllerScript.instance.nguiCamera.ScreenToWorldPoint(Camera.main.ViewportToScreenPoint(mouseStart)));
					break;
				}
			}
		}

        if (detectOnRelease == true)
        {
            if (waitForSwipe == true)
            {
                // Losing interactivity counts as a release but cancels without a result.
                if (Input.GetMouseButtonUp(0) || gameInteractive == false)
                {
					if(gameInteractive == true)
					{
						ESwipe result = CalculateSwipe(out speed, out direction);
						
						if(continuousDetection == false)
						{
							waitForSwipe = false;
						}
						
						return result;
					}
					else
					{
						waitForSwipe = false;
					}
                }
            }
        }
        else // while held down
        {
            if (Input.GetMouseButton(0) && gameInteractive == true)
            {
                if (waitForSwipe == true)
                {
                    ESwipe result = CalculateSwipe(out speed, out direction);
                    // Stops judging after the first real swipe unless continuousDetection is on.
                    if (result != ESwipe.None && continuousDetection == false)
                    {
                        waitForSwipe = false;
                    }
					
					return result;
                }
                else
                {
                    speed = this.swipeSpeed;
                    direction = this.swipeVector;
                    // While the button stays held after the swipe is judged, the previous frame's
                    // result is returned again, so the swipe keeps being reported until release.
                    return this.swipeDirection;
                }
            }
			else
			{
				// Releasing the button or losing interactivity ends the pending press in held
				// mode.
				waitForSwipe = false;
			}
        }

        speed = 0f;
        direction = Vector2.zero;
        return ESwipe.None;
    }

    //////////////////////////////////////////////////////////////////
    public Vector3 SwipeStartViewportPosition()
    {
		// Returns viewport coordinates (0 to 1 on each axis) captured at the last accepted press.
		return mouseStart;
    }

}
