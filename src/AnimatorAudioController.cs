using UnityEngine;

public class AnimatorAudioController : MonoBehaviour
{
	public float volume=1.0f;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Does nothing when there is no SFX controller or no clip, so animation events with an empty
	/// clip are harmless.
	/// </summary>
	public void PlaySound(AudioClip audio)
	{
		if(SFXControllerScript.instance!=null && audio!=null)
		{
			SFXControllerScript.instance.PlaySound(audio, volume,false, false);
		}
	}
}
