/*
 * Event responder that sets the IsActive flag of a ToggledObject according to the chosen
 * ToggleMethod.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Turn+Something+On+or+Off")]
public class ToggleObjectEventResponder : EventResponder {

    /// <summary>
    /// Chosen in the inspector and read by HandleEvent. ToggleOnAndOff is the default, because it
    /// is the first member and has the value 0.
    /// </summary>
    [Serializable]
    public enum ToggleMethod {
        ToggleOnAndOff,
        TurnOn,
        TurnOff
    }

    [SerializeField]

    [Tooltip ("The Object you would like to turn on/off.")]
    private ToggledObject objectToToggle;

    [SerializeField]
    [Tooltip ("The state to set on the object: on, off, or alternating between the two.")]
    private ToggleMethod toggleMethod;

    public override string Name {
        get {
            return "Turn Something On or Off";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // With ToggleOnAndOff, each event flips the current state, so three events go on, off, on.
        // TurnOn and TurnOff set the same value every time, so repeated events have no further
        // effect.
        if (toggleMethod == ToggleMethod.ToggleOnAndOff) {
            objectToToggle.IsActive = !objectToToggle.IsActive;
        } else if (toggleMethod == ToggleMethod.TurnOn) {
            objectToToggle.IsActive = true;
        } else if (toggleMethod == ToggleMethod.TurnOff) {
            objectToToggle.IsActive = false;
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
