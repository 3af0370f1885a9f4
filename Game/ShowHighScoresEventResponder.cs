/*
 * Event responder under the UI editor menu that, after a delay, hides the player score display and
 * creates the high-scores prefab at the origin. HandleEvent only starts the coroutine on the
 * LifetimeManager singleton; the waiting and spawning happen in LoadHighScores.
 */
using System;
using UnityEngine;
using System.Collections;

public class ShowHighScoresEventResponder : EventResponder {

    [Tooltip ("The prefab to instantiate for the high scores UI.")]
    [SerializeField]
    private GameObject highScoresPrefab;

    [Tooltip ("The delay after which to show the high scores.")]
    [SerializeField]
    private float delay;

    public override string Name {
        get {
            return "Show High Scores";
        }
    }

    public override string MenuPath {
        get {
            return EventEditorPaths.UI;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        LifetimeManager.Instance.StartCoroutine (LoadHighScores ());
    }

    private IEnumerator LoadHighScores () {
        yield return new WaitForSeconds (delay);
        // The score display is turned off before the prefab is created, so the two are never shown
        // together.
        PlayerScoreDisplay.Instance.gameObject.SetActive (false);
        UnityEngine.GameObject.Instantiate (highScoresPrefab, Vector3.zero, Quaternion.identity);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
