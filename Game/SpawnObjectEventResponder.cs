/*
 * Event responder that creates a copy of a prefab at the position of the responder's own
 * GameObject, with no rotation.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Spawn+A+Prefab")]
public class SpawnObjectEventResponder : EventResponder {

    [SerializeField]

    [Tooltip ("The Prefab you would like to spawn")]
    private GameObject objectToSpawn;

    public override string Name {
        get {
            return "Spawn A Prefab";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The position is read when the event fires, so the copy appears wherever the object is at
        // that moment.
        Instantiate (objectToSpawn, GameObject.transform.position, Quaternion.identity);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
