using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Moves the audio mixer to a reverb snapshot while a player is inside the <see cref="Zone"/> on
/// this object, and back to the normal snapshot once both have left.
/// </summary>
[RequireComponent(typeof(Zone))]
public class ReverbTrigger : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The mixer snapshot with the reverb applied")]
    private AudioMixerSnapshot reverbSnapshot;

    [SerializeField]
    [Tooltip("The mixer snapshot to return to when no player is inside")]
    private AudioMixerSnapshot normalSnapshot;

    [SerializeField]
    [Tooltip("The time in seconds to move between the snapshots")]
    private float transitionTime = 0.5f;

    private Zone zone;

    private void Start()
    {
        zone = GetComponent<Zone>();
        zone.ZoneEntered.AddListener(() =>
        {
            if (enabled && reverbSnapshot != null)
            {
                reverbSnapshot.TransitionTo(transitionTime);
            }
        });
        zone.ZoneExited.AddListener(() =>
        {
            if (enabled && normalSnapshot != null && !zone.EitherPlayerInZone)
            {
                normalSnapshot.TransitionTo(transitionTime);
            }
        });
    }
}
