using UnityEngine;

/// <summary>
/// Trigger at the bottom of the play area that removes balls which have left the start zone.
/// </summary>
public class BottomWallScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// Hit the bottom wall
	void OnTriggerEnter(Collider collider){

		// Only balls react; other colliders entering the trigger are ignored.
		BallScript ball = collider.gameObject.GetComponent<BallScript>();
		if (ball){
			ball.HitBottomWall();
		}
	}
}
