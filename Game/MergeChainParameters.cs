/*
 * Serializable settings for the merge chain between the two players, split into physical values
 * such as link count, mass, spring frequency, damping, collider radius and distances, and the
 * renderer, texture and particle settings grouped under a header. It holds no logic and is nested
 * in MergeParamters.MergeChain.
 */
using UnityEngine;

[System.Serializable]
public class MergeChainParameters {
    [SerializeField] [Tooltip("The number of links on the merge chain")] public int LinkCount;
    [SerializeField] [Tooltip("The mass of the players merge chain")] public float Mass;
    [SerializeField] [Tooltip("The frequency of the players merge chain")] public float Frequency;
    [SerializeField] [Tooltip("The dampening of the players merge chain")] public float Dampening;
    [SerializeField] [Tooltip("The rotational dampening of the players merge chain")] public float RotationalDampening;
    [SerializeField] [Tooltip("The radius of colliders on the players merge chain")] public float ColliderRadius;
    [SerializeField] [Tooltip("The distance of the merge chain")] public float Distance;
    [SerializeField] [Tooltip("The distance of the merge chain when the players are duel swinging")] public float DuelSwingDistance;
    /// <summary>
    /// Header only adds a heading in the Inspector above the fields that follow; it changes no
    /// values.
    /// </summary>
    [Header("Merge chain renderer")]
    [SerializeField] [Tooltip("The material for the collider chain")] public Material Material;
    [SerializeField] [Tooltip("The texture set for the collider chain")] public Texture Texture;
    [SerializeField] [Tooltip("The outer width of the merge chain")] public float OuterWidth;
    [SerializeField] [Tooltip("The inner width of the merge chain")] public float InnerWidth;
    [SerializeField] [Tooltip("The resolution of the merge chain")] public int Resolution;
    [SerializeField] [Tooltip("The particles to spawn when the merge chain is charging")] public GameObject ChargingParticles;
    /// <summary>
    /// ChargingParticlesColour and ChargedParticlesColour are the two colours of the charging
    /// particles, before and after the charge completes.
    /// </summary>
    [SerializeField] [Tooltip("Colour of particles while they're charging")] public Color ChargingParticlesColour;
    [SerializeField] [Tooltip("Colour of particles after they've fully charged")] public Color ChargedParticlesColour;
    [SerializeField] [Tooltip("The particles to spawn when the merge chain has finished charging")] public GameObject FinishedChargingParticles;
    [SerializeField] [Tooltip("The particles to spawn when the players slingshot")] public GameObject SlingshotParticles;
}
