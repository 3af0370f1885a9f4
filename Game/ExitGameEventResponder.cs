/*
 * Event responder under the game-control editor menu that quits the application after the screen
 * fades to white.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Exit+The+Game")]
public class ExitGameEventResponder : EventResponder {

    public override string Name {
        get {
            return "Exit the Game";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.GAME_CONTROL;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // Application.Quit runs only inside the completion callback that is passed to ScreenFade,
        // so the fade finishes before the game exits.
        ScreenFade.Instance.StartFade (Color.white, null, 0, 1, true, delegate {
            Application.Quit ();
        });
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
