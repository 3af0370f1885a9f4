/*
 * Event responder that passes the fixed InputEnabled value, set in the inspector, to
 * TogglePlayerReceiveInput on the PlayerInfo singleton each time its event fires.
 */
using System;
using UnityEngine;

[Serializable]
public class TogglePlayerInputEventResponder : EventResponder {

    [SerializeField]
    private bool InputEnabled;

    public override string Name {
        get {
            return "Toggle Player Receive Input";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        PlayerInfo.Instance.TogglePlayerReceiveInput (InputEnabled);
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
