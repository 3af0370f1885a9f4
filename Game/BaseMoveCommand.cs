/*
 * Turns the thumbstick's x input into a steady horizontal force for movement commands. CanExecute
 * stores the player in a property that the subclass speed getters and WithinMaxMoveLimit read, so
 * it must run before Execute on the same instance. It rejects players on a trampoline, pushes
 * toward a camera x bound within 5 units unless the view box is active, movement the subclass
 * forbids, and input whose direction already meets the speed cap. Execute zeroes input that a
 * constricted direction blocks, shapes it with a dampening exponent, and applies it along the
 * ground slope or along x.
 */
using UnityEngine;

public abstract class BaseMoveCommand : MovementCommand {
    protected PlayerData player { get; private set; }

    protected virtual bool MatchGroundSlopeDirection {
        get { return false; }
    }

    protected abstract float MaxAllowedSpeed { get; }
    protected abstract float AccelerationSpeed { get; }
    protected abstract bool MovementAllowed(PlayerData player);

    public override bool CanExecute(PlayerData player) {
        this.player = player;
        // This is so that we dont allow someone to push themselves off the side of the screen with the view box active
        bool pushingOutsideBound = false;
        Vector3 playerPosition = player.Transform.position;

        // && binds tighter than ||, so each side pairs a position with its matching stick sign.
        // Example: with PlayerMaxXRange 20, a player at x 16 holding right counts as pushing out,
        // while at x 14 it does not.
        if (playerPosition.x > DuelPlayerCameraManager.Instance.PlayerMaxXRange - 5f && player.MovementData.ThumbDirection.x > 0f ||
            player.Transform.position.x < DuelPlayerCameraManager.Instance.PlayerMinXRange + 5f
            && player.MovementData.ThumbDirection.x < 0f) {
              pushingOutsideBound = true;
        }
        return !player.State.Trampoline && (!pushingOutsideBound || DuelPlayerCameraManager.Instance.DuelCameraController.ViewBoxActive) && MovementAllowed(player) && WithinMaxMoveLimit();
    }

    public override void Execute(PlayerData player) {
        Vector2 thumbDirection = player.MovementData.ThumbDirection;
        if (player.MovementData.ConstrictedMovement != null) {
            if (player.MovementData.ConstrictedMovement == PlayerMovementData.MovementDirection.Left && thumbDirection.x < 0) {
                thumbDirection.x = 0f;
            }

            else if (player.MovementData.ConstrictedMovement == PlayerMovementData.MovementDirection.Right && thumbDirection.x > 0) {
                thumbDirection.x = 0f;
            }
        }

        // Example: x -0.5 with exponent 2 gives 0.25, and the check below flips it back to -0.25
        // so the direction is kept.
        float newX = Mathf.Pow(thumbDirection.x, player.MovementData.MovementParameters.standardMovement.ThumbstickDampending);
        if (thumbDirection.x < 0 && newX > 0) {
            newX *= -1f;
        }

        Vector2 force;

        if (MatchGroundSlopeDirection) {
            force = player.MovementData.GroundDetector.GroundSlope * newX * AccelerationSpeed;
        }

        else {
            force = new Vector2(newX * AccelerationSpeed, 0);
        }
        player.PhysicsData.AddForce(force);
    }

    /// <summary>
    /// True only when the stick has a nonzero x and the velocity in that same direction is below
    /// MaxAllowedSpeed; a centred stick (x = 0) fails, so CanExecute rejects frames with no input.
    /// </summary>
    private bool WithinMaxMoveLimit() {
        Vector2 thumbstickDirection = player.MovementData.ThumbDirection;
        Vector2 playerVelocity = player.PhysicsData.Velocity;
        return (thumbstickDirection.x < 0 && playerVelocity.x > -MaxAllowedSpeed) || (thumbstickDirection.x > 0 && playerVelocity.x < MaxAllowedSpeed);
    }
}
