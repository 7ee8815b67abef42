using UnityEngine;

/// <summary>
/// Mathf helpers for whole arrays of settings.
/// </summary>
public static class MathfExt
{
	// Blends each entry of a toward the same entry of b by t (0 gives a, 1 gives b). Entries
	// missing from b keep a's value.
	public static float[] ArrayLerp(int[] a, int[] b, float t)
	{
		float[] result = new float[a.Length];
		for (int i = 0; i < a.Length; ++i)
		{
			result[i] = Mathf.Lerp(a[i], i < b.Length ? b[i] : a[i], t);
		}
		return result;
	}

	public static float[] ArrayLerp(float[] a, float[] b, float t)
	{
		float[] result = new float[a.Length];
		for (int i = 0; i < a.Length; ++i)
		{
			result[i] = Mathf.Lerp(a[i], i < b.Length ? b[i] : a[i], t);
		}
		return result;
	}
}
