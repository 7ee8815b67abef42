using UnityEngine;

/// <summary>
/// Keeps one instance; later copies are destroyed in Awake.
/// </summary>
public class CameraScript : MonoBehaviour {

	// Use this for initialization
	public static CameraScript instance {get; private set;}
	void Awake(){
		// A second copy is destroyed and returns before it can replace the instance.
		if (instance != null){
			Destroy (gameObject);
			return;
		}
	    instance = this;

	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	// Reset the camera
	public void Reset(){

	}

	// Late update
	void LateUpdate () {
	
	}
}
