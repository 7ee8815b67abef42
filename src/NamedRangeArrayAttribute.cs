using UnityEngine;

// Marks an array indexed by an enum whose entries each lie between min and max, for the inspector
// to show a labelled slider per entry. Only an editor drawer would read these, so nothing is kept.
public class NamedRangeArrayAttribute : PropertyAttribute
{
	public NamedRangeArrayAttribute(System.Type enumType, float min, float max)
	{
	}
}
