/*
 * Event responder under the sounds editor menu that asks the MusicManager singleton to fade in a
 * named track. It passes the fade time and whether the new track should take over the current
 * track's playback position.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayMusicTrackEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The name of the music track to start playing (specified in music manager)")]
    private string musicTrackName;

    [SerializeField]
    [Tooltip ("The time in seconds to fade in the new track")]
    private float fadeInTime;

    [SerializeField]
    [Tooltip ("The new track should start playing at the same position as the current track is playing")]
    private bool matchPlaybackPosition;

    public override string Name {
        get {
            return "Fade In Music Track";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.SOUNDS;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // All three settings are passed through unchanged. Finding the track by name and running
        // the fade are both left to MusicManager.
        MusicManager.Instance.FadeInNewTrack (musicTrackName, fadeInTime, matchPlaybackPosition);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
