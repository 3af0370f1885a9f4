/*
 * Serializable tuning values for floating movement: deceleration after input is released, top
 * float speed, and vertical acceleration inside a float zone.
 */
using System;
using UnityEngine;

[Serializable]
public class FloatControlParameters {
    [Tooltip("The speed at which the blobs slow after the player has released the key.")] public float FloatDeccelerationRate;
    [Tooltip("The max speed at which blobs can float through the air")] public float MaxFloatSpeed;
    [Tooltip("The speed at which blobs can move up and down when in a float zone")] public float FloatAccelerationRate = 60;
}
