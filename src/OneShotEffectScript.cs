using UnityEngine;

/// <summary>
/// A pooled effect (e.g. a tile breaking) that plays for time seconds, then goes back to fromPool,
/// or switches off when it has no pool. Its material is its own copy, so each effect can be
/// coloured on its own.
/// </summary>
public class OneShotEffectScript : MonoBehaviour
{
	public float time = 1f;

	// The material to copy and control; when empty, the first renderer's material is used.
	public Material materialToControl;

	[HideInInspector]
	public ObjectPoolScript fromPool;

	Material controlledMaterial;
	float timeLeft;
	bool playing;

	void Awake()
	{
		Renderer renderer = GetComponentInChildren<Renderer>(true);
		Material source = materialToControl ? materialToControl : (renderer ? renderer.sharedMaterial : null);
		controlledMaterial = source ? gameObject.CloneAndReplaceSharedMaterials(source, true) : new Material();
	}

	void OnDestroy()
	{
		Destroy(controlledMaterial);
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			playing = false;
			if (fromPool)
			{
				fromPool.ReleaseObject(gameObject);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	public Material GetControlledMaterial()
	{
		return controlledMaterial;
	}

	// Starts (or restarts) the effect from the beginning.
	public void Play()
	{
		gameObject.SetActive(true);
		timeLeft = time;
		playing = true;
	}
}
