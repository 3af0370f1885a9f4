/*
 * Event responder under the game-control editor menu that loads a named scene through
 * SceneUtilities, with an optional loading image.
 */
using System;
using UnityEngine;

[Serializable]

[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Load+A+Scene")]
public class LoadSceneEventResponder : EventResponder {

    private const string SPLASH_SCREEN_RESOURCE_NAME = "LoadingScreenSplashScreen";

    [SerializeField]

    [Tooltip ("The name of the scene to load")]
    private string SceneName;

    [SerializeField]
    [Tooltip ("The amount of time (in seconds) to wait before the new scene loads")]
    private float Delay;

    [SerializeField]
    [Tooltip ("Whether to show the loading image or not")]
    private bool ShowLoadingImage;

    public override string Name {
        get {
            return "Load Scene";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.GAME_CONTROL;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The configured Delay is split evenly between the first two arguments. For example, a
        // Delay of 2 passes 1 and 1. The last argument is always false.
        SceneUtilities.LoadNewScene (Delay / 2, Delay / 2, SceneName, ShowLoadingImage, false);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
