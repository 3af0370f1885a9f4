/*
 * Event responder under the game-control editor menu that loads a transition scene and then, after
 * a set time, loads the next scene. Both loads go through SceneUtilities with zero delays. The
 * second load is scheduled with LifetimeManager.DelayedCallback.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaySceneTransitionAndLoadNewLevelEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The name of the scene to load")]
    private string TransitionSceneName;

    [SerializeField]
    [Tooltip ("Time in seconds (e.g. 1.5s) that the transition will be shown")]
    private float LengthOfTransition;

    [SerializeField]
    [Tooltip ("The name of the scene that will be loaded when the transition finishes")]
    private string NextSceneName;

    public override string Name {
        get {
            return "Transition & Load Scene";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.GAME_CONTROL;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The transition scene shows for LengthOfTransition seconds, then the next scene loads.
        SceneUtilities.LoadNewScene (0f, 0f, TransitionSceneName);
        // The lambda captures this responder, so NextSceneName is read when the callback runs, not
        // when it is scheduled. For example, with LengthOfTransition set to 1.5, the next scene is
        // requested about 1.5 seconds after the transition scene.
        LifetimeManager.Instance.DelayedCallback (LengthOfTransition, () => SceneUtilities.LoadNewScene (0f, 0f, NextSceneName));
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
