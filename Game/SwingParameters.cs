/*
 * Serializable settings for swinging: deceleration, swing strength and top speed, fling strength,
 * how long input stays restricted after a fling, and the chain lengths used at minimum and maximum
 * sling velocity.
 */
using System;
using UnityEngine;

[Serializable]
public class SwingParameters {
    [Tooltip("The rate of decceleration when the blob is swinging")] public float SwingDeccelerationRate;
    [Tooltip("The strength of swinging movement")] public float SwingSpeed = 5;
    [Tooltip("The strength of the fling when swinging")] public float FlingSwingStrength = 33;
    [Tooltip("The time player movement input is constricted after they've flung so they can't interfere with the fling arc")] public float FlingSwingMovementConstrictedTime = 1;
    [Tooltip("The max speed the blob can swing")] public float SwingMaxSpeed = 20;
    [Tooltip("The minumum length of a swing merge chain when slung at minimum velocity")] public float SwingChainMinLength = 4;
    [Tooltip("The maximum length of a swing merge chain when slung at maximum velocity")] public float SwingChainMaxLength = 6;
}
