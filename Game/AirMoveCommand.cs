/*
 * Supplies airborne speed and acceleration limits to the base move logic, blocks steering into a
 * wall being touched, and adds an upward push when steering toward a ledge; the air-emitter
 * subclass overrides only the acceleration.
 */
using UnityEngine;

/// <summary>
/// This move command is for moving in mid air. There is a hard cap at the maximum air walk speed.
/// </summary>
public class AirMoveCommand : BaseMoveCommand
{
    protected override float MaxAllowedSpeed
    {
        get { return player.MovementData.MovementParameters.airControl.MaxAirWalkSpeed; }
    }

    protected override float AccelerationSpeed
    {
        get { return player.MovementData.MovementParameters.airControl.AirAccelerationRate; }
    }

    protected override bool MovementAllowed(PlayerData player)
    {
        // && binds tighter than ||, so this reads (pushing right and touching the right side) or
        // (pushing left and touching the left side); e.g. thumb x 0.8 with TouchingRightSide gives
        // true, while thumb x 0 never counts as against a wall.
        bool againstWall = player.MovementData.ThumbDirection.x > 0 && player.MovementData.GroundDetector.TouchingRightSide 
            || player.MovementData.ThumbDirection.x < 0 && player.MovementData.GroundDetector.TouchingLeftSide;

        // Wall contact blocks steering only when no ledge is detected, so the player can still
        // steer up over a ledge edge.
        return player.State.InAir && (!againstWall || player.MovementData.GroundDetector.AgainstLedge);
    }

    public override void Execute(PlayerData player)
    {
        base.Execute(player);

        if (player.MovementData.ThumbDirection.x < 0 && player.MovementData.GroundDetector.AtLeftLedge 
            || player.MovementData.ThumbDirection.x > 0 && player.MovementData.GroundDetector.AtRightLedge)
        {
            // Runs after the base move, so LedgePushForce is added on top of the horizontal force
            // for the ledge side being steered toward.
            player.PhysicsData.AddForce(Vector2.up * player.MovementData.MovementParameters.standardMovement.LedgePushForce);
        }
    }
}
