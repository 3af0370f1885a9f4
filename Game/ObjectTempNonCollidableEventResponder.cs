/*
 * Event responder that turns off an object's colliders for a whole number of seconds and then
 * turns them back on. HandleEvent disables the PolygonCollider2D and every 3D Collider on the
 * object. It then starts a coroutine on the LifetimeManager singleton, which waits for duration
 * seconds and re-enables the colliders.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Lose+Confettie")]
public class ObjectTempNonCollidableEventResponder : EventResponder {

    [SerializeField]

    [Tooltip ("The object that will have it colliders turned off")]
    private GameObject objectToTemporarilyNonCollide;

    [SerializeField]
    [Tooltip ("Number of seconds the effect lasts")]
    private int duration;

    public override string Name {
        get {
            return "Turn Off Collider";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The object is expected to have a PolygonCollider2D, because the component is used
        // directly. Other kinds of 2D collider are left untouched.
        var col = objectToTemporarilyNonCollide.GetComponent<PolygonCollider2D> ();
        col.enabled = false;

        foreach (var c in objectToTemporarilyNonCollide.GetComponents<Collider>()) {
            c.enabled = false;
        }

        // For example, a duration of 3 keeps the colliders off for about three seconds of scaled
        // game time.
        LifetimeManager.Instance.StartCoroutine (CountdownToDeactivation (col));
    }

    private IEnumerator CountdownToDeactivation (PolygonCollider2D collider) {
        yield return new WaitForSeconds (duration);
        collider.enabled = true;

        // The 3D colliders are looked up again here instead of being stored, so whatever Collider
        // components are present when the wait ends are the ones re-enabled.
        foreach (var c in objectToTemporarilyNonCollide.GetComponents<Collider>()) {
            c.enabled = true;
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
