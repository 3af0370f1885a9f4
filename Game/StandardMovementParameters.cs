/*
 * Serializable core movement settings: jump strengths, walking speeds and rates, ledge push, mass,
 * gravity scale, fling force, the player distance limit with rubber banding, and the fling
 * cooldown after sticking.
 */
using System;
using UnityEngine;

[Serializable]
public class StandardMovementParameters {
    /// <summary>
    /// JumpController.Jump multiplies this by its power modifier and sets the result as vertical
    /// velocity, so 10 with a modifier of 1.5 gives 15.
    /// </summary>
    [Tooltip("The force of the blob jump")] public float JumpVelocity;
    [Tooltip("The force of the blob jump in quicksand")] public float QuicksandJumpVelocity;
    /// <summary>
    /// JumpController uses this as the delay before it closes the fall-jump window opened on
    /// leaving the ground.
    /// </summary>
    [Tooltip("The amount of time a blob can jump after they've fallen off a platform")] public float FallJumpActiveTime;
    [Tooltip("The amount in which to movement of the thumbstick is dampened to get better control")] public float ThumbstickDampending;
    [Tooltip("The maximum speed a blob can achieve walking on the ground")] public float MaxWalkingSpeed;
    [Tooltip("The rate of acceleration of the blobs horizontal movement")] public float WalkingAccelerationRate;
    [Tooltip("The rate of decceleration of the blobs horizontal movement")] public float WalkingDeccelerationRate;
    [Tooltip("The maximum speed of a blob when walking in quicksand")] public float MaxQuicksandWalkingSpeed;
    [Tooltip("The strength of the force that pushes a blob up when its at a ledge")] public float LedgePushForce;
    [Tooltip("The mass of the blob (creates greater momentum which will impact on collisions)")] public float Mass;
    [Tooltip("The scale of gravity affecting the player")] public float GravityScale;
    [Tooltip("The force applied when the blob flings")] public float FlingForce;
    /// <summary>
    /// Range limits the Inspector slider to 0 to 1.
    /// </summary>
    [Tooltip("The percentage distance from the maximum distance at which rubber banding will start to be applied."), Range(0f, 1f)] public float RubberBandingBuffer = 0.15f;
    [Tooltip("The maximum distance this player can get from the other")] public float MaximumPlayerDistance = 40.0f;
    [Tooltip("The time before the player can fling again after sticking to a wall")] public float StuckFlingCooldown = 0.1f;
}
