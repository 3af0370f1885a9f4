using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a scene's music: the named tracks that <see cref="MusicManager"/> cross-fades between,
/// and the level complete music. Two audio sources take turns, one fading in while the other
/// fades out. Music runs in unscaled time, so it goes on while the game is paused, and its volume
/// follows CustomQuality.MusicVolume.
/// </summary>
public class MusicManagerComponent : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The music tracks of this scene, played by name")]
    private List<MusicTrack> tracks = new List<MusicTrack>();

    [SerializeField]
    [Tooltip("The name of the track to play when the scene starts (optional)")]
    private string startingTrack;

    [SerializeField]
    [Tooltip("The time in seconds to fade in the starting track")]
    private float startingTrackFadeTime = 1f;

    [SerializeField]
    [Tooltip("The music played once when the level is completed")]
    private AudioClip levelCompleteMusic;

    [SerializeField]
    [Tooltip("The time in seconds to fade from the level music to the level complete music")]
    private float levelCompleteFadeTime = 0.5f;

    [SerializeField]
    [Tooltip("The time in seconds a faded volume change takes")]
    private float volumeFadeTime = 0.5f;

    // The two sources; current is the index of the one playing or fading in
    private AudioSource[] sources;
    private int current;
    // The fade level (0 - 1) of each source
    private float[] levels = new float[2];
    // The time in seconds a full fade of a source takes
    private float fadeTime;
    // The music volume applied, and the volume it moves towards
    private float volume;
    private float targetVolume;

    private void Awake()
    {
        sources = new AudioSource[2];
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = gameObject.AddComponent<AudioSource>();
            sources[i].loop = true;
            sources[i].spatialBlend = 0f;
            sources[i].volume = 0f;
        }
        UpdateVolume(false);
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(startingTrack))
        {
            FadeInNewTrack(startingTrack, startingTrackFadeTime, false);
        }
    }

    private void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;

        if (volume != targetVolume)
        {
            volume = volumeFadeTime > 0f ? Approach(volume, targetVolume, deltaTime / volumeFadeTime) : targetVolume;
        }

        for (int i = 0; i < sources.Length; i++)
        {
            float target = i == current && sources[i].isPlaying ? 1f : 0f;
            levels[i] = fadeTime > 0f ? Approach(levels[i], target, deltaTime / fadeTime) : target;

            // A source faded out is stopped, so that only the current one keeps playing.
            if (i != current && levels[i] <= 0f && sources[i].isPlaying)
            {
                sources[i].Stop();
            }
            sources[i].volume = levels[i] * volume;
        }
    }

    /// <summary>
    /// Plays the level complete music once, fading the level's music out.
    /// </summary>
    public void PlayLevelCompleteMusic()
    {
        if (levelCompleteMusic == null)
        {
            Debug.LogWarning("No level complete music set");
            return;
        }
        CrossFade(levelCompleteMusic, levelCompleteFadeTime, false, false);
    }

    /// <summary>
    /// Applies CustomQuality.MusicVolume to the music, at once or, with fade, over a short time.
    /// </summary>
    public void UpdateVolume(bool fade)
    {
        targetVolume = CustomQuality.Instance.MusicVolume;
        if (!fade)
        {
            volume = targetVolume;
            if (sources != null)
            {
                for (int i = 0; i < sources.Length; i++)
                {
                    sources[i].volume = levels[i] * volume;
                }
            }
        }
    }

    /// <summary>
    /// Cross-fades to the named track (see <see cref="MusicManager.FadeInNewTrack"/>). A track
    /// that is already playing goes on; an unknown name logs a warning.
    /// </summary>
    public void FadeInNewTrack(string trackName, float fadeTime, bool matchPlaybackPosition)
    {
        MusicTrack track = tracks.Find(t => t != null && t.Name == trackName);
        if (track == null || track.Clip == null)
        {
            Debug.LogWarning("No music track with name: " + trackName);
            return;
        }
        if (sources[current].clip == track.Clip && sources[current].isPlaying)
        {
            return;
        }
        CrossFade(track.Clip, fadeTime, matchPlaybackPosition, true);
    }

    /// <summary>
    /// Stops all music at once.
    /// </summary>
    public void StopMusic()
    {
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].Stop();
            levels[i] = 0f;
            sources[i].volume = 0f;
        }
    }

    private void CrossFade(AudioClip clip, float fadeTime, bool matchPlaybackPosition, bool loop)
    {
        AudioSource oldSource = sources[current];
        current = 1 - current;
        AudioSource newSource = sources[current];

        newSource.clip = clip;
        newSource.loop = loop;
        newSource.Play();
        if (matchPlaybackPosition && oldSource.isPlaying)
        {
            newSource.timeSamples = oldSource.timeSamples;
        }

        this.fadeTime = Mathf.Max(0f, fadeTime);
        if (this.fadeTime == 0f)
        {
            levels[current] = 1f;
            levels[1 - current] = 0f;
            oldSource.Stop();
        }
        newSource.volume = levels[current] * volume;
        oldSource.volume = levels[1 - current] * volume;
    }

    // Moves value towards target by at most step
    private static float Approach(float value, float target, float step)
    {
        return value + Mathf.Clamp(target - value, -step, step);
    }

    [Serializable]
    private class MusicTrack
    {
        public string Name;
        public AudioClip Clip;
    }
}
