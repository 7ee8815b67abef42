using UnityEngine;

public enum EMusic
{
	TitleMusic,
	IngameMusic,
	StartupMusic
}

// Plays one looping music track at a time, from ConfigCommonScript's clips and volume.
public class MusicControllerScript : MonoBehaviour
{
	public static MusicControllerScript instance { get; private set; }

	AudioSource source;

	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		source = gameObject.AddComponent<AudioSource>();
		source.loop = true;
	}

	public void PlayMusic(EMusic music)
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		AudioClip clip = music == EMusic.TitleMusic ? config.titleMusic : music == EMusic.IngameMusic ? config.ingameMusic : config.startupMusic;
		// A track already playing carries on rather than restarting.
		if(clip == null || (source.clip == clip && source.isPlaying))
		{
			return;
		}

		source.clip = clip;
		source.volume = config.musicVolume;
		source.Play();
	}

	public void StopMusic()
	{
		source.Stop();
	}
}
