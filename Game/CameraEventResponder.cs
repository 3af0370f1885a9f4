/*
 * Event responder listed under the Camera/ editor menu that can limit its handling to the first
 * event it receives, using the triggerOnce setting and the alreadyHandledEvent flag.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Add+Object+To+Camera")]
public class CameraEventResponder : EventResponder {

    [SerializeField]

    [Tooltip ("The object to make the camera track")]
    private GameObject objectToTrack;

    [SerializeField]
    [Tooltip ("Whether or not to only trigger this once")]
    private bool triggerOnce;

    /// <summary>
    /// Starts false in the constructor, becomes true after a handled event, and is only checked
    /// when triggerOnce is set.
    /// </summary>
    private bool alreadyHandledEvent;

    public CameraEventResponder () {
        alreadyHandledEvent = false;
    }

    public override string Name {
        get {
            return "Add Object To Camera";
        }
    }

    public override string MenuPath {
        get {
            return "Camera/";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // This passes on every event when triggerOnce is off; with triggerOnce on, the first event
        // passes and sets the flag, and the second and later events are skipped.
        if (!triggerOnce || alreadyHandledEvent == false && triggerOnce) {
            if (objectToTrack != null) {

            }

            alreadyHandledEvent = true;
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
