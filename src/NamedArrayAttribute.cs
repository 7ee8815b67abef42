using UnityEngine;

// Marks an array indexed by an enum, for the inspector to label each entry with the enum's names.
// Only an editor drawer would read the enum, so nothing is kept here.
public class NamedArrayAttribute : PropertyAttribute
{
	public NamedArrayAttribute(System.Type enumType)
	{
	}
}
