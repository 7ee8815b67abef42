/*
 * Gives a grid tile hit points, hit reactions and a death sequence. A collision while Normal or
 * Hide lowers health and sets a flag, and the next Update shows the new count, plays the scale and
 * colour animators, recolours the tile and either triggers "Hit" or switches to Dying. Dying
 * cancels movement, spawns a pooled destruction effect in the tile's colour, turns off the
 * colliders and, for seed bomb tiles, launches seed balls; the entity is then released once the
 * animator settles in "Dead", or right away with no animator. MoveStart and MoveEnd messages
 * switch to Jump and back to Normal, and Reset prepares a pooled tile for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileScript : MonoBehaviour {

	public float healthMultiplier = 1;

	public AudioClip[] impactSound;

	public AudioClip[] explodeSound;

	public float minRotVelocity = 0.2f;

	public Color colourHard = Color.white;
	public Color colourEasy = Color.white;

	public bool randomAxis;

	public bool supportHide;

	public enum EState
	{
		Hide = 0,
		Normal,
		Jump,
		Dying,
	}

	public int health { get; private set; }

	public GridEntityScript entity { get; private set; }

	Rigidbody rBody;

	Text text;

	ScaleAnimatorScript[] scaleAnimators;

	ColourAnimatorScript[] colourAnimators;

	/// <summary>
	/// Several collisions before the next Update each lower health, but they produce only one
	/// visual and sound response.
	/// </summary>
	bool impactLastFrame = false;

	public Material materialToFade;

	Animator animator;
	EState state;

	Collider[] colliders;

	Material myFadeMaterial;

	void Awake()
	{
		entity = GetComponent<GridEntityScript>();
		text = GetComponentInChildren<Text>();

		rBody = GetComponent<Rigidbody>();

		scaleAnimators = GetComponentsInChildren<ScaleAnimatorScript>();
		colourAnimators = GetComponentsInChildren<ColourAnimatorScript>();

		// Setup fade material.
		if(materialToFade)
		{
			// myFadeMaterial is the material UpdateColour tints and the death effect takes its
			// colour from; OnDestroy destroys it.
			myFadeMaterial = gameObject.CloneAndReplaceSharedMaterials(materialToFade);
		}
		else
		{
			MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();
			if (renderer != null)
			{
				if (renderer.sharedMaterial != null)
				{
					myFadeMaterial = gameObject.CloneAndReplaceSharedMaterials( renderer.sharedMaterial );
				}
			}
		}

		colliders = GetComponentsInChildren<Collider>();

		animator = GetComponentInChildren<Animator>();
	}

	void OnDestroy()
	{
		if(myFadeMaterial)
		{
			Destroy(myFadeMaterial);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateState();
	}

	public void SetState(EState newState)
	{
		// Leaving Dying, for example through Reset, turns the colliders back on before the new
		// state is set up.
		ExitState();

		switch (newState)
		{
			case EState.Normal:
				SetExclusiveTrigger("Idle");
				if (animator) animator.SetInteger("State", (int)newState);
				break;

			case EState.Hide:
				SetExclusiveTrigger("Hide");
				if (animator) animator.SetInteger("State", (int)newState);
				break;

			case EState.Jump:
				SetExclusiveTrigger("Jump");
				if (animator) animator.SetInteger("State", (int)newState);
				break;

			case EState.Dying:

				entity.CancelAllMovement();

				SetExclusiveTrigger("Die");
				SFXControllerScript.instance.PlaySound(explodeSound);

				// The pool can return nothing, in which case no effect plays but the tile still
				// dies.
				GameObject obj = GameSceneScript.instance.gridController.destructionEffectPool.GetFreeObject(false);
				if(obj)
				{
					OneShotEffectScript effect = obj.GetComponent<OneShotEffectScript>();
					effect.transform.position = transform.position;

					if(myFadeMaterial)
					{
						effect.GetControlledMaterial().SetColor("_Colour", myFadeMaterial.GetColor("_Colour"));
					}
					
					effect.Play();

					effect.fromPool = GameSceneScript.instance.gridController.destructionEffectPool;
				}

				// With its colliders off the dying tile stops blocking other bodies; ExitState
				// turns them back on.
				System.Array.ForEach(colliders, item => item.enabled = false);

				if(entity.type == GridEntityScript.EType.SeedBombTile)
				{
					GenerateSeeds();
				}

				if (animator) animator.SetInteger("State", (int)newState);
				break;
		}

		state = newState;
	}

	void UpdateState()
	{
		switch (state)
		{
			case EState.Normal:
			case EState.Hide:

				switch (entity.type)
				{
					case GridEntityScript.EType.SpinnerTile:
						
						// Keeps a spinner turning at no less than minRotVelocity about Y: a
						// stopped tile gets a random direction, otherwise it is pushed along its
						// current spin. Example: minRotVelocity 0.2 and a spin of -0.05 add a
						// change of -0.2, giving -0.25.
						if (rBody != null)
						{
							if (Mathf.Abs(rBody.angularVelocity.y) < minRotVelocity)
							{
								float newVelocity = 0;

								if (rBody.angularVelocity.y == 0)
								{
									newVelocity = Random.Range(0.0f, 1.0f) > 0.5f ? minRotVelocity : -minRotVelocity;
								}
								else if (rBody.angularVelocity.y > 0)
								{
									newVelocity = minRotVelocity;
								}
								else
								{
									newVelocity = -minRotVelocity;
								}

								rBody.AddRelativeTorque(Vector3.up * newVelocity, ForceMode.VelocityChange);
							}
						}
						break;
				}

				if (impactLastFrame)
				{
					// The count is blanked once health reaches zero.
					if (health > 0)
					{
						text.text = health.ToString();
					}
					else
					{
						text.text = string.Empty;
					}

					System.Array.ForEach(scaleAnimators, item => item.Play());
					System.Array.ForEach(colourAnimators, item => item.Play());

					UpdateColour();

					if (GameSceneScript.instance.gridController.CanPlayImpact())
					{
						SFXControllerScript.instance.PlaySound(impactSound);
					}
					
					// Death is decided here rather than in OnCollisionEnter, so the final hit
					// still shows its animations and sound first.
					if (health <= 0)
					{
						SetState(EState.Dying);
					}
					else
					{
						SetExclusiveTrigger("Hit");
					}

					impactLastFrame = false;
				}

				if (supportHide)
				{
					// Hide-capable tiles hide while the grid is in play and come back to Normal
					// otherwise; this only swaps between those two states.
					if (GameSceneScript.instance.gridController.IsInPlay())
					{
						if (state == EState.Normal)
						{
							SetState(EState.Hide);
						}
					}
					else
					{
						if (state == EState.Hide)
						{
							SetState(EState.Normal);
						}
					}
				}
				break;

			case EState.Dying:
				// Waits until animator layer 0 has finished transitioning and sits in "Dead";
				// without an animator the entity is released on the first Update in Dying.
				if (animator == null || (!animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).IsName("Dead")))
					{

					entity.Release();
				}				
				break;
		}
	}

	void ExitState()
	{
		switch (state)
		{
			case EState.Dying:

				System.Array.ForEach(colliders, item => item.enabled = true);
				break;
		}
	}


	void MoveStart()
	{
		SetState(EState.Jump);
	}

	void MoveEnd()
	{
		SetState(EState.Normal);
	}

	void SetExclusiveTrigger(string trigger)
	{
		// Triggers are skipped while there is no initialized animator.
		if (animator == null || !animator.isInitialized) return;
		animator.SetExclusiveTrigger(trigger);
	}

	void OnCollisionEnter(Collision collision)
	{
		// Only Normal and Hide take damage, so hits during a jump or while dying are ignored.
		if (state != EState.Normal && state != EState.Hide)
		{
			return;
		}
		health--;

		impactLastFrame = true;
	}

	void GenerateSeeds()
	{
		float angle = 0;

		// The angle advances only when a seed was obtained, so if the pool runs short the seeds
		// that do appear still fan out from 0 in steps of 45.
		for (int i = 0; i < 8; i++)
		{
			ObjectPoolScript pool = GameSceneScript.instance.gridController.entityPools[(int)GridEntityScript.EType.Ball];
			GameObject seed = pool.GetFreeObject(false);
			if (seed)
			{
				BallScript script = seed.GetComponent<BallScript>();
				script.Reset(GameSceneScript.instance.gridController, pool);
				script.transform.SetParent(GameSceneScript.instance.gridController.grid.transform);
				script.SetLocalPosition(transform.localPosition);
				script.Launch(Vector3.forward.RotateAround(Vector3.up, angle));
				script.SetBall(BallScript.EBall.Seed);

				angle += 45;
			}
		}
	}

	public void Eliminate()
	{
		if (state != EState.Dying)
		{
			SetState(EState.Dying);
		}
	}

	public void UpdateColour()
	{
		int minHealth = GameSceneScript.instance.gridController.GetMinHealth();
		int maxHealth = GameSceneScript.instance.gridController.GetMaxHealth();
		float difHealth = maxHealth - minHealth;
		// The spread is at least 10. Example: min 3, max 7 gives 10; health 14 with multiplier 2
		// counts as 7, so percent (7 - 7) / 10 = 0 gives colourHard, and health 4 gives (7 - 2) /
		// 10 = 0.5, halfway to colourEasy.
		difHealth = Mathf.Max(difHealth, 10);

		float percent = 1;
		if (difHealth > 0)
		{
			percent = (maxHealth - (health / healthMultiplier)) / difHealth;
		}

		Color newCol = Color.Lerp(colourHard, colourEasy, percent);

		if(myFadeMaterial)
		{
			myFadeMaterial.SetColor("_Colour", newCol);
		}
		
	}

	public void Reset(GridControllerScript fromGrid, ObjectPoolScript fromPool, int healthIn)
	{
		entity.Reset(fromGrid, fromPool);
		impactLastFrame = false;

		System.Array.ForEach(scaleAnimators, item => item.Stop());
		System.Array.ForEach(colourAnimators, item => item.Stop());

		if (rBody != null)
		{
			rBody.velocity = Vector3.zero;
			rBody.angularVelocity = Vector3.zero;
		}

		if (entity.type == GridEntityScript.EType.SpinnerTile)
		{
			transform.localRotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.up);
		}
		else if(randomAxis)
		{
			transform.localRotation = Quaternion.LookRotation(Vector3Ext.RandomAxisVector(true, false, true));
		}
		else
		{
			transform.localRotation = Quaternion.identity;
		}
		// Health is at least 1: healthIn 1 with multiplier 0.2 rounds to 0 and is raised to 1.
		health = Mathf.Max(1, Mathf.RoundToInt(healthIn * healthMultiplier));

		UpdateColour();

		text.text = health.ToString();

		// Setting Normal last runs ExitState, which turns the colliders back on for a tile
		// recycled while Dying.
		SetState(TileScript.EState.Normal);
	}

	public void AttackPlayer()
	{
		SetExclusiveTrigger("Attack");
	}

	public EState GetState()
	{
		return state;
	}
}
