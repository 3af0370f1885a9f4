/*
 * Event responder that stops the timer on the TimeTracker singleton when its event fires. It has
 * no settings and ignores the event arguments.
 */
using System;
using UnityEngine;

public class StopCountingTimeEventResponder : EventResponder {

    public override string Name {
        get {
            return "Stop Counting Time";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        TimeTracker.Instance.StopTimer ();
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
