/*
 * Launches both merged players in water together. An impulse of 30 along the line from this player
 * toward its partner goes to each player, then the jump time and events are recorded and the
 * partner becomes the active jump player.
 */
using UnityEngine;

/// <summary>
/// Encapsulates a common movement command
/// </summary>
public class MergedWaterJumpCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // The 0.999 factor makes the cooldown slightly longer: with a cooldown of 1, an elapsed
        // 1.0005 s scales to 0.9995 and is refused.
        return player.State.MergedToOtherPlayer && player.State.InWater && 
               (Time.time - player.MovementData.WaterzoneState.LastWaterJumpTime) * .999f > player.MovementData.MovementParameters.water.WaterJumpCooldownTime;
    }

    public override void Execute(PlayerData player)
    {
        var otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(player); 

        var direction = otherPlayerData.Transform.position - player.Transform.position;

        var force = ((Vector2)direction).normalized * 30;
        var averageVelocity = (player.PhysicsData.Velocity + otherPlayerData.PhysicsData.Velocity) / 2;

        player.PhysicsData.AddForce(force, ForceMode2D.Impulse);
        otherPlayerData.PhysicsData.AddForce(force, ForceMode2D.Impulse);

        player.MovementData.JumpController.UpdateLastJumpTime();
        player.MovementData.MovementEvents.TriggerPlayerJumped();
        player.MovementData.WaterzoneState.SetWaterJump();

        PlayerInfo.Instance.MergedWaterController.SetActiveJumpPlayer(otherPlayerData);

        return;
    }
}
