/*
 * Event responder that sets IsActive to true on the ToggledObject component of ObjectToTrigger.
 * Its Name is an empty string, and it reports EmptyEventArguments as its handled type.
 */
using System;
using UnityEngine;

public class PressurePadComponentTriggerResponder : EventResponder {

    [SerializeField]
    private GameObject ObjectToTrigger;

    public override string Name {
        get {
            return string.Empty;
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        ObjectToTrigger.GetComponent<ToggledObject> ().IsActive = true;
    }

    public override Type GetHandledType () {
        return typeof (EmptyEventArguments);
    }
}
