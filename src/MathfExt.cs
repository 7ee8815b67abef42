using UnityEngine;

/// <summary>
/// Mathf helpers for whole arrays of settings.
/// </summary>
public static class MathfExt
{
	// Blends each entry of a toward the same entry of b by t (0 gives a, 1 gives b).
	public static float[] ArrayLerp(int[] a, int[] b, float t)
	{
		return ArrayLerp(System.Array.ConvertAll(a, v => (float)v), System.Array.ConvertAll(b, v => (float)v), t);
	}

	public static float[] ArrayLerp(float[] a, float[] b, float t)
	{
		float[] result = new float[a.Length];
		for (int i = 0; i < a.Length; ++i)
		{
			result[i] = Mathf.Lerp(a[i], b[i], t);
		}
		return result;
	}
}
