/*
 * Serializable group of tuning values for horizontal movement while a blob is airborne; it holds
 * no logic and is set in the Inspector through MovementParameters.airControl.
 */
using System;
using UnityEngine;

[Serializable]
public class AirControlParameters {
    [Tooltip("The rate of acceleration of the blobs horizontal movement while in the air")] public float AirAccelerationRate;
    [Tooltip("The rate of decceleration of the blob if the player is not touching the thumbstick (horizontal only)")] public float AirDeccelerationRate;
    [Tooltip("The maximum speed a blob can achieve while in the air")] public float MaxAirMovementSpeed;
    [Tooltip("The maximum speed at which the player can accelerate the blob through the air")] public float MaxAirWalkSpeed;
}
