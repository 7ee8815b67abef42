using UnityEngine;

public enum ESound
{
	Click,
	CollectToken
	// add any other SFX here
}

public class SFXControllerScript : MonoBehaviour
{
	public AudioClip click;
	public AudioClip collectToken;
	// add any other SFX here.
	// add another public variable, and them in the editor for the prefab of this class
	// then add a case for it in the PlaySound function at the bottom of this file
	
#region SINGLETON ACCESS

	public static SFXControllerScript instance { get; private set; }

	void Awake()
	{
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		
		instance = this;
		
		DontDestroyOnLoad( gameObject );

		audioSource = GetComponent<AudioSource>();
	}

#endregion // SINGLETON ACCESS

	private AudioSource audioSource;

	void Start()
	{
	}
	
	void Update()
	{
		// The audio object follows the main camera so sounds play at the listener.
		if( Camera.main != null )
		{
			transform.position = Camera.main.transform.position;
			transform.rotation = Camera.main.transform.rotation;
		}
	}

	public void PlaySound( ESound sound, float volumeScale = 1.0f, bool exclusive = false, bool interrupt = false )
	{
		if( SFXEnabled() == false )
		{
			return;
		}
		
		AudioClip clip = null;
		
		// Volume here replaces any volumeScale passed in, so callers cannot change it for these
		// sounds.
		switch( sound )
		{
			case ( ESound.Click ):
			{
				clip = click;
				volumeScale = 0.1f; // button sounds too loud
				break;
			}
			case ( ESound.CollectToken ):
			{
				// The config's own token sound, when set, replaces the default clip.
				if( ConfigCommonScript.instance && ConfigCommonScript.instance.overrideTokenSound )
				{
					clip = ConfigCommonScript.instance.overrideTokenSound;
				}
				else
				{
					clip = collectToken;
				}
				volumeScale = 0.2f; // token sounds too loud
				break;
			}
			// ADD ANY OTHER SOUND EFFECTS TO PLAYBACK HERE:
		}

		PlaySound( clip, volumeScale, exclusive, interrupt );
	}

	public bool IsAudioPlaying()
	{
		return audioSource.isPlaying;
	}

	public void PlaySound( AudioClip soundClip, float volumeScale = 1.0f, bool exclusive = false, bool interrupt = false )
	{
		if( SFXEnabled() == false )
		{
			return;
		}

		if( soundClip != null )
		{
			// Non-exclusive sounds overlap through PlayOneShot and ignore interrupt.
			if( exclusive == false )
			{
				audioSource.PlayOneShot( soundClip, volumeScale );
			}
			else
			{
				// Exclusive playback is dropped while something is playing unless interrupt is
				// set.
				if( interrupt == false && audioSource.isPlaying == true )
				{
					return;
				}
				
				audioSource.Stop();
				// Exclusive playback goes through the clip slot and Play, so volumeScale is not
				// applied.
				audioSource.clip = soundClip;
				audioSource.Play();
			}
		}
	}

	public void PlaySound( AudioClip[] soundClipArray, float volumeScale = 1.0f, bool exclusive = false, bool interrupt = false )
	{
		if( SFXEnabled() == false || soundClipArray == null || soundClipArray.Length <= 0 )
		{
			return;
		}

		// Picks one clip at random; the upper bound is excluded.
		PlaySound( soundClipArray[RandomExt.Range( 0, soundClipArray.Length )], volumeScale, exclusive, interrupt );
	}

	public bool SFXEnabled()
	{
		return SaveDataScript.instance.SFXEnabled();
	}

	public void SetSFXEnabled( bool enabled )
	{
		SaveDataScript.instance.SetSFXEnabled( enabled );
	}
}
