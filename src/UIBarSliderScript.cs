/*
 * Slides an NGUI element on and off screen from one side, or fades it for Fade. The on-screen
 * position is the local position it has in Awake, and the off-screen position is that point moved
 * by the parent widget's width or height. This is worked out again whenever the parent's size
 * changes. SetState starts tweens for the Moving states, and their finish callbacks move the state
 * on to Onscreen or Offscreen. While in a resting state, Update pins the element to its position
 * or alpha every frame.
 */
using UnityEngine;

public class UIBarSliderScript : MonoBehaviour
{
    public enum ESide
    {
        Left,
        Right,
        Top,
        Bottom,
        Fade
    }
    
    public enum EState
    {
        Invalid,
        Offscreen,
        MovingOnscreen,
        MovingOffscreen,
        Onscreen
    }

    public ESide side;
    /// <summary>
    /// Tween duration in seconds, run in real time.
    /// </summary>
    public float speed = 0.25f;
    public bool matchParentSize;

    EState state;
    Vector3 positionOnscreen;
    Vector3 positionOffscreen;
    /// <summary>
    /// Last seen parent size, compared each frame to detect a resize.
    /// </summary>
    int parentWidgetX;
    int parentWidgetY;
    UIRect uiRect;

    void Awake ()
    {
        uiRect = GetComponent<UIRect>();
        // The scene position is taken as the on-screen spot, so it must be read here before
        // SetState moves the element away.
        positionOnscreen = transform.localPosition;
        CalculatePositions();
        SetState(EState.Offscreen);
    }

    void OnEnable ()
    {
        if (side != ESide.Fade)
        {
            // Anchors are refreshed and Update runs at once, so a newly enabled bar is placed
            // using its parent's current size in the same frame.
            UIWidget rect = transform.parent.GetComponentInParent<UIWidget>();
            rect.UpdateAnchors();
        }

        Update();
    }

    void Update ()
    {
        if (side != ESide.Fade)
        {
            UpdateSize();
        }
        UpdateState();
    }

    void UpdateSize ()
    {
        // Positions are worked out again only when the parent's width or height differs from the
        // last seen size.
        UIWidget parentWidget = transform.parent.GetComponentInParent<UIWidget>();
        if (parentWidget != null)
        {
            if (parentWidget.width != parentWidgetX || parentWidget.height != parentWidgetY)
            {
                CalculatePositions();
            }
        }
    }

    void CalculatePositions ()
    {
        UIWidget parentWidget = transform.parent.GetComponentInParent<UIWidget>();
        if (parentWidget == null)
        {
            return;
        }

        parentWidgetX = parentWidget.width;
        parentWidgetY = parentWidget.height;

        // For example, Left with an on-screen x of 50 and a parent width of 720 gives an
        // off-screen x of -670; Top moves up by the height, Bottom down.
        switch (side)
        {
            case ESide.Left:
                positionOffscreen = positionOnscreen;
                positionOffscreen.x -= parentWidgetX;
            break;
            case ESide.Right:
                positionOffscreen = positionOnscreen;
                positionOffscreen.x += parentWidgetX;
            break;
            case ESide.Top:
                positionOffscreen = positionOnscreen;
                positionOffscreen.y += parentWidgetY;
            break;
            case ESide.Bottom:
                positionOffscreen = positionOnscreen;
                positionOffscreen.y -= parentWidgetY;
            break;
            case ESide.Fade:
                positionOffscreen = positionOnscreen;
            break;
        }
    }
    
    public void SetState (EState newState)
    {
        // Repeating the current state does nothing, which also keeps a running slide from being
        // restarted.
        if (state == newState)
        {
            return;
        }

        // A slide still running would end in its own state, so it is stopped before any change.
        UITweener tween = GetComponent<UITweener>();
        if (tween)
        {
            tween.enabled = false;
        }

        switch (newState)
        {
            case EState.Offscreen:
                if (side == ESide.Fade)
                {
                    uiRect.alpha = 0.0f;
                }
                else
                {
                    transform.localPosition = positionOffscreen;
                }
            break;
            case EState.Onscreen:
                if (side == ESide.Fade)
                {
                    uiRect.alpha = 1.0f;
                }
                else
                {
                    transform.localPosition = positionOnscreen;
                }
            break;
            case EState.MovingOnscreen:
                // Asking to move on while already on screen leaves the state unchanged, after the
                // tween has already been disabled.
                if (state != EState.Onscreen)
                {
                    if (side == ESide.Fade)
                    {
                        TweenAlpha movement = TweenAlpha.Begin(gameObject, speed, 1.0f, 0.0f);
                        // Real-time tweens keep running at normal speed even when the game's time
                        // scale is slowed.
                        movement.ignoreTimeScale = true;
                        movement.method = UITweener.Method.EaseInOut;
                        movement.SetOnFinished(FinishedMovingOnscreen);
                    }
                    else
                    {
                        TweenPosition movement = TweenPosition.Begin(gameObject, speed, positionOnscreen);
                        movement.ignoreTimeScale = true;
                        movement.method = UITweener.Method.EaseInOut;
                        movement.SetOnFinished(FinishedMovingOnscreen);
                    }
                }
                else
                {
                    return;
                }
            break;
            case EState.MovingOffscreen:
                if (state != EState.Offscreen)
                {
                    if (side == ESide.Fade)
                    {
                        TweenAlpha movement = TweenAlpha.Begin(gameObject, speed, 0.0f, 0.0f);
                        movement.ignoreTimeScale = true;
                        movement.method = UITweener.Method.EaseInOut;
                        movement.SetOnFinished(FinishedMovingOffscreen);
                    }
                    else
                    {
                        TweenPosition movement = TweenPosition.Begin(gameObject, speed, positionOffscreen);
                        movement.ignoreTimeScale = true;
                        movement.method = UITweener.Method.EaseInOut;
                        movement.SetOnFinished(FinishedMovingOffscreen);
                    }
                }
                else
                {
                    return;
                }
            break;
        }

        state = newState;
    }

    void UpdateState ()
    {
        // Resting states reapply their position or alpha every frame, undoing any other change to
        // it; Moving states leave the element to the tween.
        switch (state)
        {
            case EState.Offscreen:
                if (side == ESide.Fade)
                {
                    uiRect.alpha = 0.0f;
                }
                else
                {
                    transform.localPosition = positionOffscreen;
                }
            break;
            case EState.Onscreen:
                if (side == ESide.Fade)
                {
                    uiRect.alpha = 1.0f;
                }
                else
                {
                    transform.localPosition = positionOnscreen;
                }
            break;
        }
    }

    void FinishedMovingOnscreen ()
    {
        SetState(EState.Onscreen);
    }

    void FinishedMovingOffscreen ()
    {
        SetState(EState.Offscreen);
    }

    public EState GetState ()
    {
        return state;
    }
}
