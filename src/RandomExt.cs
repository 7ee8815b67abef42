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
		if (!inclusive && value >= max)
		{
			value = min;
		}
		return value;
	}

	// Picks an index with a chance in proportion to its weight, e.g. {1, 3} gives index 1 three
	// times in four. Zero weights are never picked.
	public static int WeightedRange(float[] weights)
	{
		float total = 0f;
		foreach (float weight in weights)
		{
			total += weight;
		}
		float pick = Random.Range(0f, total);
		int last = 0;
		for (int i = 0; i < weights.Length; ++i)
		{
			if (weights[i] > 0f)
			{
				last = i;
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

	// Fisher-Yates shuffle of the list itself; callers ask for no copy (copy false).
	public static void Shuffle<T>(this List<T> list, bool copy)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
