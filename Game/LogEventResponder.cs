/*
 * Event responder that writes the configured message to the Unity console with Debug.Log each time
 * its event fires.
 */
using System;
using UnityEngine;

[Serializable]

[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Log+A+Message")]
public class LogEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The message to output to the console when called.")]
    private string message;

    public override string Name {
        get {
            return "Log A Message";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The message is logged as it stands, and nothing from the event arguments is added to it.
        Debug.Log (message);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
