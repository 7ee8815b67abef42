using UnityEngine;

/// <summary>
/// GameObject helpers.
/// </summary>
public static class GameObjectExtensionScript
{
	/// <summary>
	/// Makes a copy of material and puts it in place of material in every renderer below the
	/// object (inactive ones too when includeInactive), so changing the copy changes only this
	/// object. Returns the copy; the caller destroys it when done.
	/// </summary>
	public static Material CloneAndReplaceSharedMaterials(this GameObject gameObject, Material material, bool includeInactive = false)
	{
		Material clone = new Material(material);
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(includeInactive))
		{
			Material[] materials = renderer.sharedMaterials;
			for (int i = 0; i < materials.Length; ++i)
			{
				if (materials[i] == material)
				{
					materials[i] = clone;
				}
			}
			renderer.sharedMaterials = materials;
		}
		return clone;
	}
}
