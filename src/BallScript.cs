using UnityEngine;

/// <summary>
/// Ball that moves across the grid as an ant or a seed; the state decides physics, collider mode,
/// layer and trail. Reset must run before the ball moves, since gridController is only set there.
/// </summary>
public class BallScript : MonoBehaviour {

	public enum EBall {
		Ant,
		Seed
	}
	public enum EState {
		Static,
		Moving,
		Pickup,
		Intro
	}

	public EBall type = EBall.Ant; // Ball type
	public AudioClip ballPickupSound; // Audio to play when we pickup a ball

	public float speed = 1.0f; // Max speed of the ball
	public float speedInAir = 1.0f; // Max speed of the ball when we are in the air.
	public float axisCorrectionAngle = 1.0f; // If we hit near an axis, we correct our angle
	public int maxAxisCollisions = 8; // number of times the ball can hit an axis before we perform the angle correction
	public float downCorrection = 0.1f; // The angle correction multiplies our speed by this amount to offset downward.

	[NamedArray(typeof(EBall))]
	public GameObject[] models;	// Models for each ball
	[NamedArray(typeof(EBall))]
	public float[] scales;		// Scale for each models
	public float seedLife = 2.0f; //  Time that the seed is alive before being removed
	public bool rollWithMovement = false; // Roll the ball as it moves
	public bool faceDirection = false; // Point ball in direction of movement
	public float maxTimeWithoutSpecialCollision = 3.0f; // If we don't touch a tile or another ball in this time, we move towards the paddle

	GridControllerScript gridController; // Grid that the ball belongs to
	Vector3 lastVelocity = Vector3.forward; // Direction the ball moved last frame.
	TrailRenderer trailRenderer; // Shows the ball's path
	bool onGround; // Are we currently touching an object with a normal up
	int axisCollisionCount; // How many times we collide with an axis and gotten very close to it
	int ballAndTileLayerMask; // Layermask for the ball and tiles
	Vector3 lastPosition; // Position last frame
	float life; // How long the ball has been alive
	float timeWithoutSpecialCollision; // How long the ball has gone since hitting a special collision
	Animator animator; // Animator for the model (if it has one)

	public bool leftStartZone { get; private set; } // Has the ball left the start zone
	public GridEntityScript entity { get; private set; } // Grid entity component
	public SphereCollider sphere { get; private set; } // Shere collider component
	public Rigidbody rBody { get; private set; } // Ridig body component
	public EState state { get; private set; } // Our current state

	void Awake(){
		entity = GetComponent<GridEntityScript>();
		sphere = GetComponent<SphereCollider>();
		rBody = GetComponent<Rigidbody>();
		trailRenderer = GetComponentInChildren<TrailRenderer>();
		
		// Example: sphere radius 0.5 with local scale 2 gives an offset of 1 unit up.
		entity.gridCellPositionOffset = Vector3.up*(sphere.radius*transform.localScale.y); // set the grid cell position offset so the ball sits at the height of the tiles

		// Dropping is only switched on by entering Pickup and off again on leaving it.
		entity.enableDropping = false; // In case we start off doesn't in Pickup, disable dropping for now

		ballAndTileLayerMask = LayerMask.GetMask("Tile", "Ball"); // Get the layer mask

		animator = GetComponentInChildren<Animator>(); // Maybe we don't have a model with an animator
		
		SetBall(type); // Set the ball to whatever we wanted
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateState();
	}

	// Change state to a new state
	public void SetState(EState newState){
		// Exit runs against the old state before the new state's settings, so Pickup's trigger and
		// layer are undone first.
		ExitState(newState);
		switch (newState){
			case EState.Static:
				// Static and Intro stop physics; only Moving makes the body non-kinematic.
				rBody.isKinematic = true;
				leftStartZone = false;
				trailRenderer.enabled = false;
				axisCollisionCount = 0;
				
				SetExclusiveTrigger("Idle");
				break;
			case EState.Moving:
				// Starting on the ground makes the first clamp use speed, not speedInAir.
				onGround = true;
				rBody.isKinematic = false;
				trailRenderer.enabled = true;
				life = 0;
				timeWithoutSpecialCollision = 0;
				
				SetExclusiveTrigger("Walk");

				// Seeds the fallback direction for a zero velocity in ClampMinLatVelocity.
				lastVelocity = Vector3.forward;
				break;
			case EState.Pickup:
				entity.enableDropping = true;				
				leftStartZone = true;
				
				sphere.isTrigger = true;
				gameObject.layer = LayerMask.NameToLayer("Pickup");
				
				trailRenderer.enabled = false;
				
				SetExclusiveTrigger("Idle");
				
				break;
			case EState.Intro:
				rBody.isKinematic = true;
				// Only Intro disables the collider; leaving Intro turns it back on.
				sphere.enabled = false;
				
				entity.enableDropping = false;
				leftStartZone = true;
				
				sphere.isTrigger = true;
				gameObject.layer = LayerMask.NameToLayer("Pickup");
				
				trailRenderer.enabled = false;
				
				SetExclusiveTrigger("Walk");
				
				break;

		}
		state = newState;
	}

	// Update based on state
	void UpdateState(){
		switch (state){
			case EState.Moving:
				ClampMinLatVelocity();
				if (leftStartZone == false){
					Vector3 fromStartToBall = (gridController.launchPosition-transform.localPosition); // Get a direction from the start position to the ball
					fromStartToBall.y = 0;
					// Ignore the first tenth of a unit so a ball sitting on the launch point is
					// not counted as leaving.
					if (fromStartToBall.magnitude > 0.1f && Vector3.Dot(rBody.velocity, fromStartToBall) > 0){
						leftStartZone = true; // Ball has hit the bottom wall, so we say that it isn't in the zone any more -- this way, when the trigger as it leaves for the first time, we know it's not the one near the start
					}
				}
				UpdateBallRotation();
				CheckPositionValid();

				timeWithoutSpecialCollision += Time.deltaTime;

				life += Time.deltaTime;
				// A seed lives for seedLife seconds of movement, since life resets on each Launch.
				if (type == EBall.Seed && life > seedLife){
					GameObject newDestruction = GameSceneScript.instance.gridController.destructionEffectPool.GetFreeObject(false);
					if (newDestruction){
						OneShotEffectScript destruction = newDestruction.GetComponent<OneShotEffectScript>();
						destruction.transform.position = transform.position;  //Set destruction starting pos
						destruction.GetControlledMaterial().SetColor("_Colour", Color.red);
						destruction.Play();
						destruction.fromPool = GameSceneScript.instance.gridController.destructionEffectPool;
					}
					entity.Release();
					
				}
				break;
			case EState.Intro:
	
				break;
		}
	}

	// Exiting state
	void ExitState(EState newState){

		switch (state){
			case EState.Intro:
				sphere.enabled = true;
				sphere.isTrigger = false;
				gameObject.layer = LayerMask.NameToLayer("Ball");
				break;
			case EState.Pickup:
				entity.enableDropping = false;
						
				sphere.isTrigger = false;
				gameObject.layer = LayerMask.NameToLayer("Ball");

				break;
		}
	}

	// Sets a trigger, and clears any other trigger for the passed in cases
	void SetExclusiveTrigger(string trigger){
		// Models without an animator, or not yet initialised, simply skip animation.
		if (!animator || !animator.isInitialized)
			return;

		// Both triggers are cleared so a queued one cannot fire after the new one.
		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Walk");

		animator.SetTrigger(trigger);
	}

	// Make sure the ball always keeps a minimum speed
	void ClampMinLatVelocity(){
		Vector3 latVel = rBody.velocity;
		latVel.y = 0;
		// Keeps only the direction; lateral speed is always forced to speed or speedInAir, so this
		// sets a fixed speed, not just a minimum.
		latVel = latVel.normalized*(onGround?speed:speedInAir); // prefer normal speed

		// Check for 0 length direction
		if (latVel.magnitude <= 0.0f){
			// Use last vel
			latVel = lastVelocity;
			// If lastVelocity were zero this stays zero and the ball stands still.
			latVel = latVel.normalized*(onGround?speed:speedInAir);
		}

		// Set values
		rBody.velocity = new Vector3(latVel.x, rBody.velocity.y, latVel.z);
		// A zero result must not overwrite lastVelocity, or the fallback would be lost.
		if (latVel.magnitude <= 0.0f)
			return;

		lastVelocity = latVel;
	}

	// Roll ball with movement
	void UpdateBallRotation(){
		Vector3 displacement = transform.position-lastPosition;
		lastPosition = transform.position;

		if (rollWithMovement){
			// Uses the x scale only, assuming uniform scaling.
			Quaternion deltaRotation = Vector3Ext.CalculateRotationForSphereFromMovement(displacement, sphere.radius*transform.lossyScale.x);
			transform.rotation = deltaRotation * transform.rotation;
		}

		if (faceDirection){
			// Tiny moves are ignored so LookRotation does not jitter or get a zero vector.
			if (displacement.magnitude > 0.01f){
				transform.rotation = Quaternion.LookRotation(displacement);
			}
		}
	}

	// Hit something
	void OnCollisionEnter(Collision collision){
		// Converts the layer index to a mask bit, e.g. layer 9 gives 512.
		int hitLayer = 1 << collision.gameObject.layer;
		if ((ballAndTileLayerMask&hitLayer) != 0){ // Is it a special collision?
			HitSpecialObject(collision);
		}
		else{
			onGround = true; // We are on the ground
			HitNormalObject(collision);
		}
	}

	// Stayed in contact with something
	void OnCollisionStay(Collision collision){
		int hitLayer = 1 << collision.gameObject.layer;
		if ((ballAndTileLayerMask&hitLayer) == 0){
			onGround = true; // We are on the ground
		}
	}

	// Update at the end
	void LateUpdate(){
		// Runs after the physics callbacks of the frame, so onGround is only true if contact was
		// reported since.
		onGround = false;
	}

	// Hit an object
	void HitNormalObject(Collision collision){
		// Only hits with non-ball, non-tile objects steer the ball back towards the launch point.
		CheckForLackOfSpecialCollisions(collision);
		CheckForAxisCorrection(collision);
	}
	
	// Hit a special object
	void HitSpecialObject(Collision collision){

		// Called with null from a pickup, where there is no contact to inspect.
		if (collision != null){
			CheckForAxisCorrection(collision);
		}

		// Reset the time since we hit a special object
		timeWithoutSpecialCollision = 0.0f;
	}

	// Check for a lack of special collisions
	void CheckForLackOfSpecialCollisions(Collision collision){

		// Example: at the default 3 s, a ball that has only hit walls for 3 s or more gets
		// steered.
		if (timeWithoutSpecialCollision < maxTimeWithoutSpecialCollision) //Ball has recently hit something special
			return; // Exit

		Vector3 velocity = rBody.velocity;
		velocity.y = 0.0f;
		Vector3 toLaunchPosition = gridController.launchPosition - transform.position;
		toLaunchPosition.y = 0.0f;
		toLaunchPosition = toLaunchPosition.normalized * velocity.magnitude; // Speed is same as on the ground
		// Turns by at most 45 degrees per hit, keeping the current speed.
		Vector3 newVelocity = Vector3.RotateTowards(velocity, toLaunchPosition, 45.0f * Mathf.Deg2Rad, 0.0f);
		newVelocity.y = rBody.velocity.y;
		rBody.velocity = newVelocity;
	}

	// Check to see if we need to fix any axis collisions
	void CheckForAxisCorrection(Collision collision){

		// Make sure we aren't a bouncing collision
		if (Mathf.Abs(collision.contacts[0].normal.y) > 0.7f)
			return;

		// Get our velocity in 2D
		Vector3 curVelocity = rBody.velocity; curVelocity.y = 0;

		// Check to see if we are close to any axes
		float xDiff = Vector3.Angle(Vector3.right, curVelocity);
		// Folds the angle into 0..90 so both directions along an axis count, e.g. 175 becomes 5.
		if (xDiff > 90.0f)
        	xDiff = 180.0f - xDiff;
		float zDiff = Vector3.Angle(Vector3.forward, curVelocity);
		if (zDiff > 90.0f)
        	zDiff = 180.0f - zDiff;

		if (xDiff < axisCorrectionAngle || zDiff < axisCorrectionAngle){
			axisCollisionCount++;
		}
		else
			axisCollisionCount = 0;

		// With the default 8, the correction fires on the ninth near-axis bounce in a row.
		if (axisCollisionCount > maxAxisCollisions){
			// Correct the angle by pointing towards the corner
			if (xDiff < zDiff){
				// The push goes along the other axis, away from the axis the ball is close to.
				// Example: speed 1 and downCorrection 0.1 add 0.1.
				if (curVelocity.z > 0){
					rBody.velocity += Vector3.forward*(speed*downCorrection);	
				}
				else{
					rBody.velocity += Vector3.back*(speed*downCorrection);	
				}
			}
			else{
				if (curVelocity.x > 0){
					rBody.velocity += Vector3.right*(speed*downCorrection);	
				}
				else{
					rBody.velocity += Vector3.left*(speed*downCorrection);	
				}
			}

			// Re-clamp so the push changes direction only, not speed.
			ClampMinLatVelocity();
			axisCollisionCount = 0;
		}
	}

	// We hit a pickup ball
	void OnTriggerEnter(Collider collider){

		// Only a pickup ball reacts; the moving ball that hits it does nothing here.
		if (state != EState.Pickup)
			return;

		if (collider.gameObject.GetComponent<BallScript>()){
			gridController.CollectedBall();

			// Send the ball away from the pickup
			Launch(transform.position-collider.transform.position);

			SFXControllerScript.instance.PlaySound(ballPickupSound, 0.5f , false, false);

			// Counts as a special collision so the new ball is not steered straight away.
			HitSpecialObject(null);
		}
	}

	// Check if the ball has left the game bounds
	void CheckPositionValid(){

		bool positionValid = true;
		positionValid = gridController.grid.gridOuterBounds.Contains(transform.position);

		if (!positionValid) // Outside the play area
			entity.Release();
	}

	// We have hit the bottom wall
	public void HitBottomWall(){
		// A ball still at the launch line is kept so the next launch has a ball there.
		if (leftStartZone)	{// Only destroy if we have left the baseline -- this way balls can exist at the base line when only one is in play
			gridController.BallHitBottomWall(this);
			entity.Release();
		}
	}

	// Make the ball a pickup
	public void MakePickup(){
		SetState(EState.Pickup);
		// Random facing so pickups do not all look alike.
		transform.rotation = Random.rotation;
	}

	// Allows the ball to move and makes it physical
	public void Launch(Vector3 direction){
		SetState(EState.Moving);
		rBody.angularVelocity = Vector3.zero;
		// A zero direction gives zero velocity, which the clamp then replaces with lastVelocity.
		rBody.velocity = direction.normalized*speed;
	}
	
	// Reset the ball with a given grid controller and pool
	public void Reset(GridControllerScript gridControllerIn, ObjectPoolScript fromPool){

		// The entity reset runs first, and the trail is cleared so no line is drawn from the old
		// position.
		entity.Reset(gridControllerIn, fromPool);
		trailRenderer.Clear();

		gridController = gridControllerIn;
		rBody.angularVelocity = Vector3.zero;
		rBody.velocity = Vector3.zero;
		transform.rotation = Quaternion.identity;

		gameObject.layer = LayerMask.NameToLayer("Ball");
		// Pooled balls always come back as ants in Static state.
		SetBall(EBall.Ant);
		SetState(EState.Static);
	}

	// Use this to set the local position of the ball
	public void SetLocalPosition(Vector3 newPosition){
		transform.localPosition = newPosition;
		// Takes the world position just set, so the first roll or facing step does not use a stale
		// displacement.
		lastPosition = transform.position;
	}

	// Change the ball type
	public void SetBall(EBall ball){
		type = ball;

		// Set active
		for (int i = 0; i < models.Length; i++){
			// Models and scales are indexed by the EBall value and must have an entry for each
			// type.
			models[i].SetActive(i == (int)ball);
			if (i == (int)ball){
				transform.localScale = Vector3.one*scales[i]; //Set Size here
				// Recomputed because the scale changed, as in Awake.
				entity.gridCellPositionOffset = Vector3.up*(sphere.radius*transform.localScale.y); // set the grid cell position offset so the ball sits at the height of the tiles
			}
		}

		// Set the layer and rotation
		if (ball == EBall.Ant){
			gameObject.layer = LayerMask.NameToLayer("Ball");
			faceDirection = true;
			rollWithMovement = false;
		}
		if (ball == EBall.Seed){
			gameObject.layer = LayerMask.NameToLayer("Seed");
			faceDirection = false;
			rollWithMovement = true;
		}
	}
}
