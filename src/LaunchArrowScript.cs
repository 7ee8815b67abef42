/*
 * Shows a launch arrow whose length and aim ease toward targets set by SetArrow. Each frame the
 * arrow's Z scale lerps toward the requested length capped at maxArrowLength, a separate
 * trajectory object takes up the part beyond that cap, and the arrow's forward lerps toward the
 * stored direction. SetArrow limits the aim to maxLaunchAngle degrees from Vector3.forward and can
 * apply everything at once.
 */
using UnityEngine;

public class LaunchArrowScript : MonoBehaviour {

	public GameObject arrow;
	public GameObject trajectory;

	public float maxLaunchAngle = 70;

	public float lengthSpeed = 15;
	public float rotSpeed = 10;

	public float maxArrowLength = 5;

	Vector3 destScale;
	Vector3 destDirection;

	// Use this for initialization
	void Start () {
		// The target scale starts at the arrow's scene scale, so the arrow does not shrink before
		// SetArrow is first called.
		destScale = arrow.transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		arrow.transform.localScale = Vector3.Lerp(arrow.transform.localScale, new Vector3(destScale.x, destScale.y, Mathf.Min(maxArrowLength, destScale.z)), Time.deltaTime * lengthSpeed);
		// The trajectory length is the excess over the cap plus one, but never more than the full
		// length. Example: maxArrowLength 5 and length 8 give an arrow of 5 and a trajectory of
		// min(3 + 1, 8) = 4, while length 0.5 gives a trajectory of 0.5.
		trajectory.transform.localScale = Vector3.Lerp(trajectory.transform.localScale, new Vector3(destScale.x, destScale.y, Mathf.Min(Mathf.Max(destScale.z - maxArrowLength, 0) + 1, destScale.z)), Time.deltaTime * lengthSpeed);
		arrow.transform.forward = Vector3.Lerp(arrow.transform.forward, destDirection, Time.deltaTime * rotSpeed);
	}

	public void SetPosition(Vector3 position)
	{
		transform.localPosition = position;
	}

	public Vector3 GetPosition()
	{
		return transform.localPosition;
	}

	public void SetArrow(Vector3 direction, float length, bool instant = false)
	{
		// Only Z carries the length; X and Y keep the arrow's current scale.
		destScale = new Vector3(arrow.transform.localScale.x, arrow.transform.localScale.y, length);

		if (instant)
		{
			arrow.transform.localScale = new Vector3(destScale.x, destScale.y, Mathf.Min(maxArrowLength, destScale.z));
			trajectory.transform.localScale = new Vector3(destScale.x, destScale.y, Mathf.Min(Mathf.Max(destScale.z - maxArrowLength, 0) + 1, destScale.z));
		}


		// A zero direction leaves the previous aim in place.
		if (direction.magnitude > 0)
		{
			float angleToForward = Vector3.Angle(Vector3.forward, direction);

			if (angleToForward > maxLaunchAngle)
			{
				// RotateTowards turns Vector3.forward toward the request by at most maxLaunchAngle
				// converted to radians, so an out-of-range aim is held exactly at the limit.
				direction = Vector3.RotateTowards(Vector3.forward, direction, maxLaunchAngle * Mathf.Deg2Rad, 1);
			}

			destDirection = direction;
			
			if (instant)
			{
				arrow.transform.forward = destDirection;
			}
		}
	}

	public Vector3 GetArrowDirection()
	{
		return arrow.transform.forward;
	}
}
