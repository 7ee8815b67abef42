using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vector3 helpers: random axes, rolling spheres, picking points on planes and turning vectors.
/// </summary>
public static class Vector3Ext
{
	// One of the allowed axes, pointing either way, e.g. (true, false, true) gives one of +x, -x,
	// +z, -z.
	public static Vector3 RandomAxisVector(bool x, bool y, bool z)
	{
		List<Vector3> axes = new List<Vector3>(3);
		if (x)
		{
			axes.Add(Vector3.right);
		}
		if (y)
		{
			axes.Add(Vector3.up);
		}
		if (z)
		{
			axes.Add(Vector3.forward);
		}
		Vector3 axis = axes[RandomExt.Range(0, axes.Count)];
		return RandomExt.Range(0, 2) == 0 ? axis : -axis;
	}

	/// <summary>
	/// The turn a sphere of this radius makes rolling along the floor by movement: about the
	/// horizontal axis across the movement, by distance / radius radians. Height changes do not
	/// roll it.
	/// </summary>
	public static Quaternion CalculateRotationForSphereFromMovement(Vector3 movement, float radius)
	{
		movement.y = 0f;
		float distance = movement.magnitude;
		if (distance <= 0f)
		{
			return Quaternion.identity;
		}
		Vector3 axis = Vector3.Cross(Vector3.up, movement / distance);
		return Quaternion.AngleAxis(distance / radius * Mathf.Rad2Deg, axis);
	}

	// Where the ray's line meets the plane (also behind the ray's origin).
	public static Vector3 GetPointOnPlaneFromRay(Plane plane, Ray ray)
	{
		return ray.GetPoint(-(Vector3.Dot(plane.normal, ray.origin) + plane.distance) / Vector3.Dot(plane.normal, ray.direction));
	}

	// The vector turned about axis by degrees.
	public static Vector3 RotateAround(this Vector3 vector, Vector3 axis, float degrees)
	{
		return Quaternion.AngleAxis(degrees, axis) * vector;
	}
}
