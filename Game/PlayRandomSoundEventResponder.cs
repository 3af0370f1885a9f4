/*
 * Event responder under the sounds editor menu that plays one clip chosen at random from a list,
 * at the main camera's position, with a set volume.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PlayRandomSoundEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The list of sounds to pick from.")]
    private List<AudioClip> soundsToPlay;

    [SerializeField]
    [Tooltip ("Sets the volume of the soundclip.")]
    private float volume = 1f;

    public override string Name {
        get {
            return "Play A Random Sound";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.SOUNDS;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The integer overload of Range excludes its upper bound, so with three clips the index is
        // 0, 1 or 2. The list needs at least one clip for the lookup below to work.
        var random = UnityEngine.Random.Range (0, soundsToPlay.Count);

        AudioUtilities.PlayClipAtPoint (soundsToPlay[random], Camera.main.transform.position, volume);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
