using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random, so Random.InitState makes them repeatable.
/// </summary>
public static class RandomExt
{
	// Whole number from min up to, but not including, max.
	public static int Range(int min, int max)
	{
		return Random.Range(min, max);
	}

	// Number between min and max. With inclusive false, max itself is never returned.
	public static float Range(float min, float max, bool inclusive = true)
	{
		float value = Random.Range(min, max);
		if (!inclusive && value >= max && max > min)
		{
			value = min;
		}
		return value;
	}

	/// <summary>
	/// Picks an index with a chance in proportion to its weight, e.g. {1, 3} gives index 1 three
	/// times in four. Zero and negative weights are never picked; when no weight is positive it
	/// gives 0.
	/// </summary>
	public static int WeightedRange(float[] weights)
	{
		float total = 0f;
		int last = 0;
		for (int i = 0; i < weights.Length; ++i)
		{
			if (weights[i] > 0f)
			{
				total += weights[i];
				last = i;
			}
		}
		if (total <= 0f)
		{
			return 0;
		}
		float pick = Random.Range(0f, total);
		for (int i = 0; i < weights.Length; ++i)
		{
			if (weights[i] > 0f)
			{
				pick -= weights[i];
				if (pick < 0f)
				{
					return i;
				}
			}
		}
		// pick equal to total lands on the last positive weight.
		return last;
	}

	/// <summary>
	/// Fisher-Yates shuffle. With copy false the list itself is shuffled and returned; with copy
	/// true a shuffled copy is returned and the list is left as it was.
	/// </summary>
	public static List<T> Shuffle<T>(this List<T> list, bool copy)
	{
		List<T> result = copy ? new List<T>(list) : list;
		for (int i = result.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T temp = result[i];
			result[i] = result[j];
			result[j] = temp;
		}
		return result;
	}
}
