using UnityEngine;

/// <summary>
/// Marks an array indexed by an enum whose entries each lie between min and max, so the inspector
/// shows a labelled slider per entry.
/// </summary>
public class NamedRangeArrayAttribute : PropertyAttribute
{
	public readonly string[] names;
	public readonly float min;
	public readonly float max;

	public NamedRangeArrayAttribute(System.Type enumType, float min, float max)
	{
		names = System.Enum.GetNames(enumType);
		this.min = min;
		this.max = max;
	}
}
