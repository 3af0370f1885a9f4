/*
 * Event responder under the FX editor menu that enables or disables an Animator and then plays a
 * state on it.
 */
using System;
using UnityEngine;

[Serializable]
public class TriggerAnimationEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The animation component to trigger")]
    private Animator animation;

    [SerializeField]
    [Tooltip ("The name of the animation clip to play. Leave empty to play the default clip.")]
    private string clip;

    [SerializeField]
    [Tooltip ("Whether to enable or disable the animation")]
    private bool EnableAnimation;

    public override string Name {
        get {
            return "Trigger Animation";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.FX;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The enabled flag is set first, and Play is called afterwards whichever way the flag was
        // set.
        animation.enabled = EnableAnimation;

        // A null or empty clip calls the integer overload of Play, which takes a state name hash,
        // with 0. Otherwise the state is played by its name.
        if (string.IsNullOrEmpty (clip)) {
            animation.Play (0);
        } else {
            animation.Play (clip);
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
