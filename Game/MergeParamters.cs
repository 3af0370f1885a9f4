/*
 * Serializable merge settings: how far and how fast the merge arm extends, the particle effect for
 * a merge, and the nested merge chain settings.
 */
using System;
using UnityEngine;

[Serializable]
public class MergeParamters {
    [SerializeField] [Tooltip("The length of the merge arm the player can extend when trying to initate a merge")] public float MergeArmLength;
    [SerializeField] [Tooltip("The amount of time the merge arm will spend extending and retracting")] public float MergeArmExtendTime;
    [SerializeField] [Tooltip("The particle effect spawned when the players merge")] public GameObject MergeParticleEffect;
    [SerializeField] [Tooltip("Merge chain settings")] public MergeChainParameters MergeChain;
}
