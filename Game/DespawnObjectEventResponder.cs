/*
 * Event responder that destroys the object assigned in objectToDespawn each time its event fires.
 */
using System;
using UnityEngine;

[Serializable]
public class DespawnObjectEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The Prefab you would like to despawn")]
    private GameObject objectToDespawn;

    public override string Name {
        get {
            return "Despawn A Prefab";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // Unity's Destroy does not remove the object at once; it waits until the current update
        // loop has finished.
        Destroy (objectToDespawn);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
