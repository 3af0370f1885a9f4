/*
 * Always executable; calls RetractThumbsUp with true, the counterpart of the thumbs-down command's
 * false.
 */
using UnityEngine;

public class RetractThumbsUpCommand : MovementCommand {
    public override bool CanExecute(PlayerData player) {
        return true;
    }

    public override void Execute(PlayerData player) {
        player.GraphicsData.ThumbsUpArm.RetractThumbsUp(true);
    }
}
