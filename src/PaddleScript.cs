/*
 * Tracks a paddle's state and a scalar interpolator that eases toward a target each frame.
 * SetState calls ExitState, applies the new state's entry effect (Idle hides the GameObject,
 * Appear shows it only if hidden), then records the state. Update moves posT toward destT in every
 * state; IsMoving reports whether they still differ.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// paddle state
/// </summary>
public class PaddleScript : MonoBehaviour
{
    public enum EState
    {
        Idle,
        Appear,
        Fire,
        Moving,
    }

    public Text textDisplay;

    private EState state;

    // move paddle
    private float posT;                 // interpolator
    /// <summary>
    /// Target for posT, set through SetTDest.
    /// </summary>
    private float destT = 0.0f;         // moving to
    public float moveSpeed = 1.0f;


    private void Awake()
    {
    }

    private void Start()
    {
        SetState(EState.Idle);
    }

    private void Update()
    {
        UpdateState();
    }


    public void SetState(EState newState)
    {
        ExitState();

        switch (newState)
        {
            case EState.Appear:
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    SetExclusiveTrigger("Appear");
                }
                break;

            case EState.Fire:
                SetExclusiveTrigger("Fire");
                break;

            case EState.Moving:
                break;

            case EState.Idle:
                // While inactive, Unity stops calling Update, so posT holds until Appear
                // reactivates the object.
                gameObject.SetActive(false);
                break;
        }

        state = newState;
    }

    private void UpdateState()
    {
        switch (state)
        {
            case EState.Idle:
            case EState.Appear:
            case EState.Fire:
            case EState.Moving:
                // MoveTowards never overshoots: with posT 0, destT 1, moveSpeed 1 and 0.5 s
                // frames, posT goes 0.5, then 1, then stays.
                posT = Mathf.MoveTowards(posT, destT, Time.deltaTime * moveSpeed);
                UpdatePosition(false);
                break;
        }
    }

    private void ExitState()
    {
        switch (state)
        {
            case EState.Moving:
                break;
        }
    }


    private void SetExclusiveTrigger(string trigger)
    {
    }


    private void UpdatePosition(bool force = false)
    {
    }

    public bool IsMoving()
    {
        // Exact float equality works here because MoveTowards returns destT itself once within one
        // step.
        return destT != posT;
    }

    public void SetText(string textIn)
    {
        textDisplay.text = textIn;
    }

    public void ResetPosition(Vector3 destPositionIn)
    {
    }

    public void SetTDest(float newT)
    {
        destT = newT;
    }

    public EState GetState()
    {
        return state;
    }
}
