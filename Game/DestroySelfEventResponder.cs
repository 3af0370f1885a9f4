/*
 * Event responder that destroys the GameObject it is attached to, read from the inherited
 * GameObject property, when its event fires.
 */
using System;
using UnityEngine;

[Serializable]
public class DestroySelfEventResponder : EventResponder {

    public override string Name {
        get {
            return "Destory Self";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        Destroy (GameObject);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
