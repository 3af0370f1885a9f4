/*
 * Event responder under the game-control editor menu that calls TogglePause on the PauseControl
 * singleton each time its event fires. It has no settings.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Toggle+Pause")]
public class TogglePauseEventResponder : EventResponder {

    public override string Name {
        get {
            return "Toggle Pause";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.GAME_CONTROL;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        PauseControl.Instance.TogglePause ();
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
