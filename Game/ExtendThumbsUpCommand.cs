using UnityEngine;

/// <summary>
/// This is fired when the player inputs ThumbsUp and triggers the thumb's up arm.
/// </summary>
public class ExtendThumbsUpCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Needed because the stick path sends this on every update above the threshold.
        return !player.GraphicsData.ThumbsUpArm.ExtendingThumbsUp
            && !player.State.Dead && !player.State.MergedToOtherPlayer;
    }

    public override void Execute(PlayerData player)
    {
        player.GraphicsData.ThumbsUpArm.ExtendThumbsUp(true);
    }
}
