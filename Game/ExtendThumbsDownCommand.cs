using UnityEngine;

/// <summary>
/// This is fired when the player inputs ThumbsDown and triggers the thumb's up arm.
/// </summary>
public class ExtendThumbsDownCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Blocks only a repeat of thumbs-down and merged players. Unlike thumbs-up, this does not
        // check for death.
        return !player.GraphicsData.ThumbsUpArm.ExtendingThumbsDown
            && !player.State.MergedToOtherPlayer;
    }

    public override void Execute(PlayerData player)
    {
        player.GraphicsData.ThumbsUpArm.ExtendThumbsUp(false);
    }
}
