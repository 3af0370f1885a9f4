/*
 * Event responder that removes a set amount of confetti from the score of the player whose
 * GameObject carries the responder.
 */
using System;
using UnityEngine;

[Serializable]
[LinkedDocumentation ("https://wiki.example/wiki/display/DEV/Lose+Confettie")]
public class LoseConfettiEventResponder : EventResponder {

    [SerializeField]
    [Tooltip ("The amount of confetti to lose")]
    private int loseAmount = 1;

    public override string Name {
        get {
            return "Lose Confetti";
        }
    }

    public override void HandleEvent (object sender, GenericEventArguments args) {
        // GetPlayerData maps the responder's own GameObject to player data. A null result means
        // the responder is not on a player, and in that case a warning is logged and nothing else
        // happens.
        var player = PlayerInfo.Instance.GetPlayerData (this.GameObject);

        if (player != null) {
            player.GameplayData.Score.RemoveCollectedConfettiCount (loseAmount);
        } else {
            Debug.LogWarning ("Attempt to remove confetti from gameobject that is not player, this event must be placed on a player gameobject");
        }
    }

    public override Type GetHandledType () {
        return typeof (GenericEventArguments);
    }
}
