using UnityEngine;

/// <summary>
/// Fades in a music track when a player enters the <see cref="Zone"/> on this object.
/// </summary>
[RequireComponent(typeof(Zone))]
public class MusicZone : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The name of the music track to play inside the zone (specified in music manager)")]
    private string musicTrackName;

    [SerializeField]
    [Tooltip("The time in seconds to fade in the track")]
    private float fadeInTime = 1f;

    [SerializeField]
    [Tooltip("The track should start playing at the same position as the current track is playing")]
    private bool matchPlaybackPosition;

    private void Start()
    {
        GetComponent<Zone>().ZoneEntered.AddListener(() =>
        {
            // A disabled music zone plays nothing.
            if (enabled)
            {
                MusicManager.Instance.FadeInNewTrack(musicTrackName, fadeInTime, matchPlaybackPosition);
            }
        });
    }
}
