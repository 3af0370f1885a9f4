/*
 * Walking force along the ground slope at the walking acceleration rate, with no speed cap from
 * the base class, allowed only while on the ground and not just after a jump.
 */
using UnityEngine;

public class GroundMoveCommand : BaseMoveCommand {
    protected override float AccelerationSpeed
    {
        get
        {
            return player.MovementData.MovementParameters.standardMovement.WalkingAccelerationRate;
        }
    }

    protected override float MaxAllowedSpeed
    {
        get
        {
            return float.MaxValue;
        }
    }

    protected override bool MatchGroundSlopeDirection {
        get { return true; }
    }

    protected override bool MovementAllowed(PlayerData player) {
        var maxWalkingSpeed = player.MovementData.MovementParameters.standardMovement.MaxWalkingSpeed;
        bool movingRight = player.MovementData.ThumbDirection.x > 0;
        // With ground slowdown disabled and speed above MaxWalkingSpeed, pushing further in the
        // direction of travel is refused while pushing against it still brakes; e.g. moving right
        // too fast, holding right is denied.
        if (player.State.OnGround && player.MovementData.SpeedLimiter.DisableGroundSlowdown && player.PhysicsData.Velocity.magnitude > maxWalkingSpeed) {
            if (movingRight && player.PhysicsData.Velocity.x > 0 || !movingRight && player.PhysicsData.Velocity.x < 0) {
                return false;
            }
        }
        return player.State.OnGround && !player.MovementData.JumpController.JustJumped;
    }
}
