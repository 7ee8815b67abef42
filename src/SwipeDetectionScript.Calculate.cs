using UnityEngine;

public partial class SwipeDetectionScript
{
	/// <summary>
	/// Compares the pointer now with mouseStart, both in viewport space. A move shorter than
	/// mouseMoveForSwipe (a share of the screen) is no swipe. A longer one is Left, Right, Up or
	/// Down along its larger axis when that direction is detected, otherwise Vector. speed is the
	/// distance over the press time.
	/// </summary>
	private ESwipe CalculateSwipe(out float speed, out Vector2 direction)
	{
		Vector2 move = Camera.main.ScreenToViewportPoint(Input.mousePosition) - mouseStart;
		float distance = move.magnitude;
		if (distance < mouseMoveForSwipe || distance <= 0f)
		{
			speed = 0f;
			direction = Vector2.zero;
			return ESwipe.None;
		}
		speed = distance / Mathf.Max(pressDuration, 0.001f);
		direction = normaliseDirection ? move / distance : move;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
		{
			if (move.x < 0f && detectLeft)
			{
				return ESwipe.Left;
			}
			if (move.x > 0f && detectRight)
			{
				return ESwipe.Right;
			}
		}
		else
		{
			if (move.y > 0f && detectUp)
			{
				return ESwipe.Up;
			}
			if (move.y < 0f && detectDown)
			{
				return ESwipe.Down;
			}
		}
		return ESwipe.Vector;
	}
}
