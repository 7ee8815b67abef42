using UnityEngine;

/// <summary>
/// A pooled effect (e.g. a tile breaking) that plays for time seconds, then goes back to fromPool.
/// Its material is its own copy, so each effect can be coloured on its own.
/// </summary>
public class OneShotEffectScript : MonoBehaviour
{
	public float time = 1f;

	[HideInInspector]
	public ObjectPoolScript fromPool;

	Material controlledMaterial;
	float timeLeft;

	void Awake()
	{
		controlledMaterial = gameObject.CloneAndReplaceSharedMaterials(GetComponentInChildren<Renderer>(true).sharedMaterial, true);
	}

	void OnDestroy()
	{
		Destroy(controlledMaterial);
	}

	// Runs only while handed out by the pool.
	void Update()
	{
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			fromPool.ReleaseObject(gameObject);
		}
	}

	public Material GetControlledMaterial()
	{
		return controlledMaterial;
	}

	// Called as the pool hands it out: starts the effect from the beginning.
	public void Play()
	{
		timeLeft = time;
	}
}
