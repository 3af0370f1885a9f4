/*
 * Serializable settings for blobs in water: jump height, skipping across the surface in normal and
 * trampoline mode with the horizontal speed lost per bounce, movement rates, merged chain
 * distance, rotation and jump strength, pin drop strength, buoyancy, drag, jump cooldown and
 * trampoline surface behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class WaterParameters {
    [Tooltip("The height of a blobs jump when they are under water")] public float WaterJumpHeight;
    /// <summary>
    /// The bounce settings come in normal and trampoline pairs, so the two modes can be tuned
    /// separately.
    /// </summary>
    [Tooltip("The required horizontal velocity of the blob to bounce off the water in regular mode")] public float WaterHorizontalBounceSpeed;
    [Tooltip("The required horizontal velocity of the blob to bounce off the water in trampoline mode")] public float WaterTrampolineHorizontalBounceSpeed;
    [Tooltip("The amount of horizontal velocity lost on each water bounce when not in trampoline")] public float BounceLostHorizontalVelocity;
    [Tooltip("The amount of horizontal velocity lost on each water bounce when in trampoline mode")] public float BounceTrampolineLostHorizontalVelocity;
    [Tooltip("The speed at which players move while under water in the air")] public float WaterAirAccelerationRate;
    [Tooltip("The speed at which players move while under water on the ground")] public float WaterGroundAccelerationRate;
    /// <summary>
    /// A chain distance kept apart from MergeChainParameters.Distance for use underwater.
    /// </summary>
    [Tooltip("The distance of the merge chain when players are underwater")] public float MergeChainDistance;
    [Tooltip("The strength of the force that aligns the rotation of players when merged and underwater")] public float MergeRotationStrength;
    [Tooltip("The strength of the merged water jump")] public float MergedWaterJumpStrength;
    [Tooltip("The period of between merge jumps for optimal strength")] public float MergedWaterJumpPeriod;
    [Tooltip("The downward strength of the water pin drop")] public float WaterPinDropStrength;
    [Tooltip("The amount of buoyancy a blob experiances when in the water in normal form")] public float Buoyancy = 1;
    [Tooltip("The amaount of drag a blob experiances when moving through water")] public float WaterDrag = 0.5f;
    [Tooltip("The amount of cooldown time a player has when they jump in the water")] public float WaterJumpCooldownTime = 0.1f;
    [Tooltip("The amount of time a blob floats on the surface of the water when they're in trampoline mode")] public float TrampolineFloatSurfaceTime = 1.0f;
    /// <summary>
    /// Range limits the Inspector slider to 0 to 1.
    /// </summary>
    [Tooltip("The amount the trampoline dampens the players vertical velocity if they fall into the water while trampolining (and not skipping horizontally)"), Range(0.0f, 1.0f)] public float TrampolineVerticalImpactDampen = 0.8f;
}
