/*
 * Event responder that plays a button's press animation through the AnimateButtonComponent on the
 * assigned object; its Obsolete attribute has error set, so any code that references the class
 * fails to compile.
 */
using System;
using UnityEngine;

[Obsolete ("Buttons no longer used?", true)]
public class AnimateButtonPressEventResponder : EventResponder {

    [SerializeField]

    private GameObject button;

    public override string Name {
        get {
            return "Animate Button Press";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        button.GetComponent<AnimateButtonComponent> ().Animate ();
    }

    public override Type GetHandledType () {
        return typeof (EmptyEventArguments);
    }
}
