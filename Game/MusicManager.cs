using UnityEngine;

/// <summary>
/// The music controls that events and animations use. The music itself is played by the scene's
/// <see cref="MusicManagerComponent"/>, which holds the named tracks; without one in the scene a
/// warning is logged and nothing plays.
/// </summary>
public class MusicManager
{
    public static MusicManager Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<MusicManager>(LifetimeManager.Scope.Persistent);
        }
    }

    /// <summary>
    /// Cross-fades from the current track to the named one over fadeTime seconds. With
    /// matchPlaybackPosition the new track starts where the current one is.
    /// </summary>
    public void FadeInNewTrack(string trackName, float fadeTime, bool matchPlaybackPosition)
    {
        MusicManagerComponent component = Object.FindObjectOfType<MusicManagerComponent>();
        if (component == null)
        {
            Debug.LogWarning("No music manager in the scene to play music track: " + trackName);
            return;
        }
        component.FadeInNewTrack(trackName, fadeTime, matchPlaybackPosition);
    }

    /// <summary>
    /// Stops the music at once.
    /// </summary>
    public void StopMusic()
    {
        MusicManagerComponent component = Object.FindObjectOfType<MusicManagerComponent>();
        if (component != null)
        {
            component.StopMusic();
        }
    }
}
