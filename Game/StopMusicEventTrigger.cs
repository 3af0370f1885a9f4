/*
 * Stops the music through the MusicManager instance whenever the event fires.
 */
using UnityEngine;

public class StopMusicEventTrigger : EventTrigger
{
    public override void Action()
    {
        MusicManager.Instance.StopMusic();
    }
}
