/*
 * Base for water jumps: allowed in water or at the surface, when not on a trampoline or stuck and
 * past the water jump cooldown. ApplyJumpForce marks the water jump on the zone state and jumps to
 * the water jump height.
 */
using UnityEngine;

public abstract class WaterJumpCommand : MovementCommand {

    public override bool CanExecute(PlayerData player) {
        // && binds tighter than ||, so AtSurface alone satisfies the water condition even outside
        // a zone. Example: a 0.5 s cooldown rejects a jump 0.4 s after the last one.
        return (player.State.InWater && player.MovementData.WaterzoneState.LastWaterZone != null ||
            player.MovementData.WaterzoneState.AtSurface) &&
            !player.State.Trampoline && !player.State.Stuck &&
            (Time.time - player.MovementData.WaterzoneState.LastWaterJumpTime >
            (player.MovementData.MovementParameters.water.WaterJumpCooldownTime));
    }

    protected void ApplyJumpForce(PlayerData playerData) {
        playerData.MovementData.WaterzoneState.SetWaterJump();
        playerData.MovementData.JumpController.JumpAbsolute(playerData.MovementData.MovementParameters.water.WaterJumpHeight, true);
    }
}
