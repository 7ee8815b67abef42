using UnityEngine;

// Represents a token in the game that can be collected
public class CollectibleTokenScript : MonoBehaviour{

	public AudioClip collectSound; // Sound made when the token is collected

	public GridEntityScript entity { get; private set; } // Grid entity component

	// Awake - called before Start
	void Awake(){
		entity = GetComponent<GridEntityScript>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// There was a trigger event
	void OnTriggerEnter(Collider collider){

		// Any ball collects the token, whatever its state or type.
		if (collider.gameObject.GetComponent<BallScript>()){
			SFXControllerScript.instance.PlaySound(collectSound, 0.5f , false, false);
			GameSceneScript.instance.gridController.CollectedToken();
			// Release comes last, after the sound and the count.
			entity.Release();
		}

	}
}
