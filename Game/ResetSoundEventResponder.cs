/*
 * Event responder under the Sounds/ editor menu that restarts the assigned AudioSource each time
 * its event fires.
 */
using System;
using UnityEngine;

public class ResetSoundEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The audiosource to reset")]
    private AudioSource sound;

    public override string Name {
        get {
            return "Reset Sound";
        }
    }

    public override string MenuPath {
        get {
            return "Sounds/";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // AudioSource.Play starts the source's clip from the beginning, even if the clip is
        // already playing.
        sound.Play ();
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
