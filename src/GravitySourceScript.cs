using UnityEngine;

/// <summary>
/// Pulls balls toward itself across the board. The pull is strength at the source and fades to
/// nothing at range; it only bends the path, since the ball keeps its own speed.
/// </summary>
public class GravitySourceScript : MonoBehaviour
{
	public float strength = 10f;
	public float range = 5f;

	// Called each FixedUpdate for every moving ball.
	public void ApplyForce(Rigidbody body)
	{
		Vector3 toSource = transform.position - body.transform.position;
		// Balls roll on the board, so only the pull along the board counts.
		toSource.y = 0f;
		float distance = toSource.magnitude;
		if (distance <= 0.001f || distance > range)
		{
			return;
		}
		body.velocity += toSource / distance * (strength * (1f - distance / range) * Time.fixedDeltaTime);
	}
}
