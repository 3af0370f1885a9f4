/*
 * Applies jumps for one player by setting vertical velocity and records the jump time; it also
 * opens a short fall-jump window when the player leaves the ground without having just jumped.
 */
using UnityEngine;

public class JumpController {
    private PlayerData playerData;

    public JumpController(PlayerData playerData) {
        this.playerData = playerData;

        // Walking off a ledge allows a jump for FallJumpActiveTime seconds, after which a delayed
        // callback closes the window; leaving the ground within 0.1 seconds of a jump does not
        // open it.
        playerData.MovementData.GroundDetector.LeaveGroundEvent.AddListener(() => {
            if (!JustJumped) {
                FallJumpAllowed = true;
                LifetimeManager.Instance.DelayedCallback(playerData.MovementData.MovementParameters.standardMovement.FallJumpActiveTime, () => { FallJumpAllowed = false; });
            }
        });
    }

    public bool JustJumped {
        get { return Time.time - LastJumpTime < 0.1f; }
    }
    public bool FallJumpAllowed { get; private set; } = false;
    public bool DisableJump { get; set; } = false;
    public float LastJumpTime { get; private set; } = 0f;

    public void UpdateLastJumpTime() {
        LastJumpTime = Time.time;
    }

    public void Jump(float powerModifier = 1f) {
        float jumpVelocity = playerData.MovementData.MovementParameters.standardMovement.JumpVelocity;
        JumpAbsolute(jumpVelocity * powerModifier);
    }

    /// <summary>
    /// Does nothing while jumping is disabled or the player is dead; a jump that goes ahead ends
    /// any open fall-jump window.
    /// </summary>
    public void JumpAbsolute(float jumpVelocity, bool triggerJumpEvent = true) {
        if (DisableJump || playerData.State.Dead) {
            return;
        }

        FallJumpAllowed = false;

        playerData.PhysicsData.SetVerticalVelocity(jumpVelocity);
        UpdateLastJumpTime();

        if (triggerJumpEvent) {
            playerData.MovementData.MovementEvents.TriggerPlayerJumped();
           
        }
        if (FileLogger.LoggingActive) {
            FileLogger.Log("jump", playerData.GameObject.name + ":" + playerData.Transform.position);
        }
    }
}
