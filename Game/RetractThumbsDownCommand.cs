/*
 * Always executable; calls RetractThumbsUp with false, where the thumbs-up command passes true.
 */
using UnityEngine;

public class RetractThumbsDownCommand : MovementCommand {
    public override bool CanExecute(PlayerData player)
    {
        return true;
    }

    public override void Execute(PlayerData player)
    {
        player.GraphicsData.ThumbsUpArm.RetractThumbsUp(false);
    }
}
