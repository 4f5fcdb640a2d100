/*
 * Static music player built on one persistent object with three AudioSources: an intro loop, a
 * background loop and one for single sounds. Each play call stops and unloads the other track, and
 * every volume change recomputes both music sources from the saved volume, a duck amount and a
 * fade factor. The object is created on first use and survives scene loads.
 */
using UnityEngine;

public class MusicManager
{
	private static float introVolume = 0.5f;
	private static float backgroundVolume = 1.0f;
	private static float fadeVolume = 1.0f;
	private static float duck = 0.0f;
	private static float volume = 1.0f;

	private static AudioSource introAudioSource;
	private static AudioSource backgroundAudioSource;
    private static AudioSource otherSoundSource;
    private static GameObject musicManagerObject;

	private static void CreateMusicObject()
	{
        // The object reference guards creation, so repeated calls reuse the same three sources,
        // which are told apart only by the fields they were stored in.
        if (musicManagerObject == null)
        {
            musicManagerObject = new GameObject("MusicManager");
            introAudioSource = musicManagerObject.AddComponent<AudioSource>();
            backgroundAudioSource = musicManagerObject.AddComponent<AudioSource>();
            otherSoundSource = musicManagerObject.AddComponent<AudioSource>();
            MonoBehaviour.DontDestroyOnLoad(musicManagerObject);
        }
	}

	public static void PlayIntroMusic()
	{
		CreateMusicObject();

        backgroundAudioSource.Stop();
        AudioClip backgroundClip = backgroundAudioSource.clip;
        backgroundAudioSource.clip = null;
        // Unloading frees the clip's memory; the next play reloads it from Resources.
        Resources.UnloadAsset(backgroundClip);

        // Clears any fade set earlier so it does not carry into the intro track.
        fadeVolume = 1.0f;

		// An intro that is already playing keeps running from where it is instead of restarting.
		if (!introAudioSource.isPlaying)
		{
			introAudioSource.clip = (AudioClip)Resources.Load("Sounds/Music/music_intro", typeof(AudioClip));
			// Reapplies the saved volume so the new clip gets the current duck and fade.
			SetVolume(GetVolume());
			introAudioSource.loop = true;
			introAudioSource.Play();
		}
	}

	public static void StopIntroMusic()
	{
		CreateMusicObject();

		if (introAudioSource != null)
		{
			introAudioSource.Stop();
            AudioClip introClip = introAudioSource.clip;
            introAudioSource.clip = null;
            Resources.UnloadAsset(introClip);
		}
	}

	public static void PlayBackgroundMusic()
	{
		CreateMusicObject();

        introAudioSource.Stop();
        AudioClip introClip = introAudioSource.clip;
        introAudioSource.clip = null;
        Resources.UnloadAsset(introClip);

		if (!backgroundAudioSource.isPlaying)
		{
			backgroundAudioSource.clip = (AudioClip)Resources.Load("Sounds/Music/music_bg", typeof(AudioClip));
			SetVolume(GetVolume());
			backgroundAudioSource.loop = true;
			backgroundAudioSource.Play();
		}
	}

	public static void StopBackgroundMusic()
	{
		CreateMusicObject();

		if (backgroundAudioSource != null)
		{
			backgroundAudioSource.Stop();
            AudioClip backgroundClip = backgroundAudioSource.clip;
            backgroundAudioSource.clip = null;
			Resources.UnloadAsset(backgroundClip);
		}
	}

	public static void Pause()
	{
		if (introAudioSource != null)
		{
			introAudioSource.Pause();
		}

		if (backgroundAudioSource != null)
		{
			backgroundAudioSource.Pause();
		}
	}

	public static void Resume()
	{
		// The stop methods clear the clip, so only tracks that were playing or paused start again.
		if (introAudioSource != null && introAudioSource.clip != null)
		{
			introAudioSource.Play();
		}

		if (backgroundAudioSource != null && backgroundAudioSource.clip != null)
		{
			backgroundAudioSource.Play();
		}
	}

	public static void PlaySound(AudioClip clip, float volume = 1.0f)
	{
		CreateMusicObject();
		// This parameter hides the static volume, so single sounds ignore the music volume, duck
		// and fade.
		otherSoundSource.volume = volume;
        otherSoundSource.clip = clip;
        otherSoundSource.Play();
	}

	public static void Duck(float percentage)
	{
		duck = Mathf.Clamp01(percentage);
		SetVolume(GetVolume());
	}

	public static void SetFadeVolume(float v)
	{
		fadeVolume = v;
		SetVolume(GetVolume());
	}

	public static float GetVolume()
	{
        CreateMusicObject();
		// A stored preference wins; the in-memory value is only the default when nothing is saved.
		return PlayerPrefs.GetFloat("MusicVolume", volume);
	}

	public static void SetVolume(float v)
	{
		CreateMusicObject();
		volume = Mathf.Clamp01(v);
		if (introAudioSource != null)
		{
			// Example: volume 0.8, duck 0.25 and fade 1 give 0.5 * 0.8 * 0.75 * 1 = 0.3 for the
			// intro and 0.6 for the background.
			introAudioSource.volume = introVolume * volume * (1f - duck) * fadeVolume;
		}
		if(backgroundAudioSource != null)
		{
			backgroundAudioSource.volume = backgroundVolume * volume * (1f - duck) * fadeVolume;
		}

		// Written on every call, so Duck and SetFadeVolume also save the clamped volume again.
		PlayerPrefs.SetFloat("MusicVolume", volume);
	}
}
