using UnityEngine;

public class AudioSourceController : MonoBehaviour
{
	private AudioSource audioSource;

	void Awake ()
	{
		audioSource=GetComponent<AudioSource>();;
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Keeps this source's enabled flag in step with the global SFX setting every frame.
		if(SFXControllerScript.instance!=null)
		{
			if(audioSource.enabled!=SFXControllerScript.instance.SFXEnabled())
			{
				audioSource.enabled=SFXControllerScript.instance.SFXEnabled();
			}
		}
	}
}
