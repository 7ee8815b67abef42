/*
 * Adds rotateSpeed degrees per second to a running set of Euler angles and applies them on top of
 * the rotation the object had at Start.
 */
using UnityEngine;

public class RotateScript : MonoBehaviour
{
	public Vector3 rotateSpeed;

	private Quaternion refRotation;

	private Vector3 rot = new Vector3();

	void Start()
	{
		refRotation = transform.rotation;
	}
	
	void Update()
	{
		rot += rotateSpeed * Time.deltaTime;

		// Each angle is wrapped into 0 to 360, so 350 plus 20 becomes 10, and the value returned
		// by GetRotationValues stays in that range.
		rot.x = Mathf.Repeat( rot.x, 360.0f );
		rot.y = Mathf.Repeat( rot.y, 360.0f );
		rot.z = Mathf.Repeat( rot.z, 360.0f );

		// The accumulated rotation multiplies refRotation from the left, so it turns about world
		// axes on top of the starting orientation.
		transform.rotation = Quaternion.Euler( rot ) * refRotation;
	}

	public Vector3 GetRotationValues()
	{
		return rot;
	}
}
