/*
 * Event responder that plays an audio clip once at a chosen position and volume. ToString names
 * the clip, or shows a placeholder while none is set.
 */
using UnityEngine;

namespace DaltaFen.Events.EventResponders
{
    public class PlaySound : EventResponder
    {
        [SerializeField]
        [Tooltip("The audio clip to play")]
        private AudioClip sound = null;

        [SerializeField]
        [Tooltip("The volume of the sound to play")]
        private float volume = 1;

        [SerializeField]
        [Tooltip("The location where to play the sound")]
        private SoundLocation location = SoundLocation.CameraPosition;
        
        public override string MenuItem { get { return "Sound/Play Sound"; } }

        public override void Action()
        {
            // CameraPosition, the default, plays at the main camera's position, and
            // GameobjectPosition plays at the position of gameobject. PlayClipAtPoint uses its own
            // temporary source, so repeated calls can overlap.
            AudioSource.PlayClipAtPoint(sound, location == SoundLocation.CameraPosition ? Camera.main.transform.position : gameobject.transform.position, volume);
        }

        public override string ToString()
        {
            return "Play sound: " + (sound == null ? "<clip not set>" : sound.name);
        }

        private enum SoundLocation
        {
            GameobjectPosition,
            CameraPosition
        }
    }
}
