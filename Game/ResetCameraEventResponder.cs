/*
 * Event responder registered in the editor under the Camera/ menu as Clear Camera Objects. It
 * handles generic event arguments and has no inspector settings.
 */
using System;
using UnityEngine;

[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Clear+Camera+Objects")]
public class ResetCameraEventResponder : EventResponder {

    public override string Name {
        get {
            return "Clear Camera Objects";
        }
    }

    public override string MenuPath {
        get {
            return "Camera/";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
