/*
 * Keeps the most recently awoken instance as a static singleton that owns one looping AudioSource
 * it adds itself; PlayMusic and StopMusic both use that source, so they need Awake to have run
 * first.
 */
using UnityEngine;

public enum EMusic
{
	TitleMusic,
	IngameMusic,
	StartupMusic
}

// Plays one of ConfigCommonScript's music clips, looping, at its musicVolume.
public class MusicControllerScript : MonoBehaviour
{
	public static MusicControllerScript instance { get; private set; }

	AudioSource source;

	void Awake()
	{
		instance = this;
		source = gameObject.AddComponent<AudioSource>();
		source.loop = true;
	}

	public void PlayMusic(EMusic music)
	{
		ConfigCommonScript config = ConfigCommonScript.instance;
		// Any value other than the two named ones gets startupMusic.
		source.clip = music == EMusic.TitleMusic ? config.titleMusic : music == EMusic.IngameMusic ? config.ingameMusic : config.startupMusic;
		source.volume = config.musicVolume;
		source.Play();
	}

	public void StopMusic()
	{
		source.Stop();
	}
}
