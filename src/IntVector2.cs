using UnityEngine;

/// <summary>
/// A grid cell: a pair of whole numbers. Subtracting two gives the step between them, and it turns
/// into a Vector3 (x, y, 0) for distance maths.
/// </summary>
[System.Serializable]
public struct IntVector2
{
	public int x;
	public int y;

	public IntVector2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static IntVector2 operator -(IntVector2 a, IntVector2 b)
	{
		return new IntVector2(a.x - b.x, a.y - b.y);
	}

	public static implicit operator Vector3(IntVector2 v)
	{
		return new Vector3(v.x, v.y, 0f);
	}

	public override bool Equals(object obj)
	{
		return obj is IntVector2 && ((IntVector2)obj).x == x && ((IntVector2)obj).y == y;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}
}
