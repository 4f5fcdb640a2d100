/*
 * Keeps a fixed pool of 128 AudioSource components on one lazily created GameObject and plays each
 * clip through a free source from that pool. Every public entry point calls CreateInstance first,
 * so the pool exists before it is used. Pause, Resume and StopAll share the paused flag and the
 * pausedAudioSources list. While the manager is paused, Play queues new clips in that list instead
 * of starting them, and Resume starts everything the list holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager
{
    /// <summary>
    /// The single GameObject that holds every pooled AudioSource; it stays null until
    /// CreateInstance runs.
    /// </summary>
    private static GameObject soundManagerObject;

    private static List<AudioSource> audioSourcePool = new List<AudioSource>();
    /// <summary>
    /// Holds the sources that Pause halted and the sources that Play queued while paused; Play
    /// treats them as busy, and Resume starts them.
    /// </summary>
    private static List<AudioSource> pausedAudioSources = new List<AudioSource>();

    private static bool paused = false;

    public static void CreateInstance()
    {
        // Only the first call builds the pool; later calls find the object already set and do
        // nothing.
        if (soundManagerObject == null)
        {
            soundManagerObject = new GameObject("SoundManager");

            // The pool size is fixed; when all 128 sources are busy or held, Play drops the clip.
            for (int i = 0; i < 128; i++)
            {
                AudioSource newSource = soundManagerObject.AddComponent<AudioSource>();
                newSource.playOnAwake = false;
                audioSourcePool.Add(newSource);
            }
        }
    }

    public static void Play(AudioClip clip)
    {
        SoundManager.Play(clip, 1);
    }

    /// <summary>
    /// Play a sound at a custom volume. Final volume will be this times NGUITools.soundVolume.
    /// Calling this method will automatically create the SoundManager instance.
    /// </summary>
    public static void Play(AudioClip clip, float volume)
    {
        SoundManager.CreateInstance();

        // find an unused audio source
        AudioSource newSource = null;
        // The loop does not stop at the first match, so the last free source in the pool is the
        // one used.
        for (int i = 0; i < audioSourcePool.Count; i++)
        {
            AudioSource source = audioSourcePool[i];
            // A paused source reports isPlaying as false, so the list check keeps its held clip
            // from being overwritten.
            if (!source.isPlaying && !pausedAudioSources.Contains(source))
            {
                newSource = source;
            }
        }

        if (newSource == null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogWarning("Could not find an unused audio source. Try increasing pool size.");
            }
            return;
        }

        newSource.clip = clip;
        // Example: a global sound volume of 0.5 and a volume of 0.8 give 0.4.
        newSource.volume = NGUITools.soundVolume * volume;

        if (paused)
        {
            pausedAudioSources.Add(newSource);
        }
        else
        {
            newSource.Play();
        }
    }

    public static void StopAll()
    {
        SoundManager.CreateInstance();

        pausedAudioSources.Clear();
        for (int i = 0; i < audioSourcePool.Count; i++)
        {
            AudioSource source = audioSourcePool[i];
            source.Stop();
        }

        // Nothing is held paused after a stop, so sounds played afterwards are heard at once.
        paused = false;
    }

    public static void Pause()
    {
        SoundManager.CreateInstance();

        // A second Pause in a row keeps what the first one paused or queued.
        if (!paused)
        {
            // Only a fresh Pause empties the list. A second Pause in a row keeps what the first
            // one paused or queued.
            pausedAudioSources.Clear();
        }
        for (int i = 0; i < audioSourcePool.Count; i++)
        {
            AudioSource source = audioSourcePool[i];
            // Skipping sources already in the list means a repeated Pause never adds the same
            // source twice.
            if (source.isPlaying && !pausedAudioSources.Contains(source))
            {
                source.Pause();
                pausedAudioSources.Add(source);
            }
        }

        paused = true;
    }

    public static void Resume()
    {
        SoundManager.CreateInstance();

        // Starts both kinds of entry: sources halted by Pause and clips queued by Play while
        // paused.
        for (int i = 0; i < pausedAudioSources.Count; i++)
        {
            AudioSource source = pausedAudioSources[i];
            source.Play();
        }

        pausedAudioSources.Clear();

        paused = false;
    }
}
