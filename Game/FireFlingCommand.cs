using UnityEngine;

/// <summary>
/// This is fired when the player fires a fling. It notifies the fling controller
/// </summary>
public class FireFlingCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        return player.State.AimingFling;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.FlingController.FireFling();

        // When merged, the partner gets this player's fling force as an impulse so both travel
        // together. The force is read after FireFling has run.
        if (PlayerInfo.Instance.PlayersMerged)
        {
            var otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(player);
            otherPlayer.PhysicsData.AddForce(player.MovementData.FlingController.GetCurrentFlingForce(false), ForceMode2D.Impulse);
        }
    }
}
