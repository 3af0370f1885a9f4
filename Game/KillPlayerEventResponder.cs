/*
 * Event responder for collision events that kills the player involved in the collision.
 */
using System;
using static CollisionHandler;
using UnityEngine;

[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Kill+The+Player")]
public class KillPlayerEventResponder : EventResponder {

    public override string Name {
        get {
            return "Kill The Player";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // The generic arguments are converted to CollisionEventArguments through the CastArguments
        // helper, which matches the type that GetHandledType reports. The player is taken from the
        // blob collision's PlayerData, logged, and then killed through its GameplayData.
        var collisionArgs = CastArguments<CollisionEventArguments> (args);
        var playerData = collisionArgs.BlobCollision.PlayerData;

        Debug.Log ("Killing player: " + playerData.GameObject);

        playerData.GameplayData.KillPlayer ();
    }

    public override Type GetHandledType () {
        return typeof (CollisionEventArguments);
    }
}
