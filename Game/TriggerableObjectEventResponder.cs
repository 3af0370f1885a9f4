/*
 * Event responder that calls TriggerObject on the assigned TriggerableObject each time its event
 * fires, ignoring the event arguments. The object must be assigned in the inspector.
 */
using System;
using UnityEngine;

public class TriggerableObjectEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The triggerable object to trigger")]
    private TriggerableObject triggerObject;

    public override string Name {
        get {
            return "Trigger object";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        triggerObject.TriggerObject ();
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
