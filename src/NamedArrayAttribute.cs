using UnityEngine;

/// <summary>
/// Marks an array indexed by an enum, so the inspector labels each entry with the enum's names.
/// </summary>
public class NamedArrayAttribute : PropertyAttribute
{
	public readonly string[] names;

	public NamedArrayAttribute(System.Type enumType)
	{
		names = System.Enum.GetNames(enumType);
	}
}
