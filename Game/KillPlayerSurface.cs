/*
 * Kills a player who reaches the AreaTriggerComponent on this object, by collision or by trigger.
 * A collision kills at once on every hit. A trigger entry can require line of sight through
 * ForcePushZone, fires once per life, and can wait timeToKill with input disabled before the kill.
 * Start seeds per-player state for both players and clears the once-per-life flag when each one
 * respawns. Both paths broadcast PlayerKilled and can destroy this object, and the destroyed flag
 * ignores any events that come after.
 */
using System.Collections.Generic;
using DaltaFen.Helper;
using UnityEngine;

// A surface that when the player collides with it, the player instantly dies. Only applicable for surfaces with colliders
[LinkedDocumentation("https://docs.example/linked/kill-player-surface")]
[RequireComponent(typeof(AreaTriggerComponent))]
public class KillPlayerSurface : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The particle effect to spawn when the player hits this surface (optional)")]
    private GameObject particleEffect;

    [SerializeField]
    [Tooltip("Whether the death particles should match the player colour")]
    private bool particlesMatchPlayerColour;

    [SerializeField]
    [Tooltip("Whether to parent the particle effect to the player when spawned")]
    private bool parentParticlesToPlayer;

    [SerializeField]
    [Tooltip("The time it takes to kill the player after they enter this death surface (requires trigger collider)")]
    private float timeToKill;

    [SerializeField]
    [Tooltip("Whether to destroy this object on impact with player")]
    private bool destroyOnImpactPlayer;

    [SerializeField]
    [Tooltip("Whether requires line of site to kill player (must be placed on object with ForcePushZone component)")]
    private bool requiresLineOfSite;

    [SerializeField]
    [Tooltip("Wether to spawn the death particles only after the time to kill time")]
    private bool spawnParticlesAfterTimeToKill;

    public readonly EventBroadcaster PlayerKilled = new EventBroadcaster();
    /// <summary>
    /// Keyed by both players' PlayerData and seeded in Start, so the handlers can index without a
    /// missing-key exception. Holds each player's last spawned effect so a delayed kill can remove
    /// it.
    /// </summary>
    private Dictionary<PlayerData, GameObject> particles = new Dictionary<PlayerData, GameObject>();
    /// <summary>
    /// Per-life guard for the trigger path; true from trigger entry until that player respawns.
    /// </summary>
    private Dictionary<PlayerData, bool> playerKillTriggered = new Dictionary<PlayerData, bool>();

    private ForcePushZone forcePushZone;
    private bool destroyed;

    private void Start()
    {
        particles[PlayerInfo.Instance.PlayerOneData] = null;
        particles[PlayerInfo.Instance.PlayerTwoData] = null;
        playerKillTriggered[PlayerInfo.Instance.PlayerOneData] = false;
        playerKillTriggered[PlayerInfo.Instance.PlayerTwoData] = false;

        PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => playerKillTriggered[PlayerInfo.Instance.PlayerOneData] = false);
        PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => playerKillTriggered[PlayerInfo.Instance.PlayerTwoData] = false);

        // If the ForcePushZone is missing, this only logs, and forcePushZone stays null.
        if (requiresLineOfSite)
        {
            forcePushZone = GetComponent<ForcePushZone>();
            if (forcePushZone == null)
            {
                Debug.LogError("Kill player surface with 'requires line of site' requires force push zone component, on gameobject: " + gameObject.name);
            }
        }

        GetComponent<AreaTriggerComponent>().CollisionEnteredEvent.AddListener(data =>
        {
            // Unity's Destroy takes effect at the end of the frame, so this flag stops other
            // events in the same frame from killing again.
            if (!destroyed)
            {
                // The collision path has no line-of-sight check, no once-per-life guard and no
                // delay.
                var args = (CollisionHandler.CollisionEventArguments) data;
                args.BlobCollision.PlayerData.GameplayData.KillPlayer();
                SpawnParticles(args.BlobCollision.PlayerData);

                PlayerKilled.Broadcast();

                if (destroyOnImpactPlayer)
                {
                    destroyed = true;
                    Destroy(gameObject);
                }
            }
        });

        GetComponent<AreaTriggerComponent>().TriggerEnterEvent.AddListener(data =>
        {
            if (!destroyed) {
                var args = (CollisionHandler.TriggerEventArguments) data;
                // Checked before the flag is set, so a blocked entry does not use up the player's
                // kill for this life.
                if (requiresLineOfSite && !forcePushZone.HasLineOfSight(args.BlobCollision.PlayerData))
                {
                    return;
                }

                // Only trigger the kill once per life
                if (playerKillTriggered[args.BlobCollision.PlayerData])
                {
                    return;
                }
                // Set before any delay, so re-entering during timeToKill does not schedule a
                // second kill.
                playerKillTriggered[args.BlobCollision.PlayerData] = true;

                // Spawn particles early if the time to kill is now
                if (!spawnParticlesAfterTimeToKill) {
                    SpawnParticles(args.BlobCollision.PlayerData);
                }
                
                PlayerKilled.Broadcast();

                // Kill player after time to kill expires (if above 0)
                if (timeToKill > 0f)
                {
                    // With timeToKill 1.5, input is off from entry and KillPlayer runs 1.5 seconds
                    // later.
                    args.BlobCollision.PlayerData.MovementData.PlayerInputDisabled = true;
                    LifetimeManager.Instance.DelayedCallback(timeToKill, () =>
                    {
                        args.BlobCollision.PlayerData.GameplayData.KillPlayer();

                        // If time to kill is above 0, spawn particles after player dies, otherwise spawn them at the point they get hurt
                        if (!spawnParticlesAfterTimeToKill && particles[args.BlobCollision.PlayerData] != null)
                        {
                            Destroy(particles[args.BlobCollision.PlayerData]);
                            particles[args.BlobCollision.PlayerData] = null;
                        }
                        else if (spawnParticlesAfterTimeToKill)
                        {
                            SpawnParticles(args.BlobCollision.PlayerData);
                        }
                    });
                } 
                // Otherwise instantly kill player
                else
                {
                    // When timeToKill is zero or less and spawnParticlesAfterTimeToKill is set,
                    // this path spawns no particles.
                    args.BlobCollision.PlayerData.GameplayData.KillPlayer();
                }

                if (destroyOnImpactPlayer)
                {
                    destroyed = true;
                    Destroy(gameObject);
                }
            }
        });
    }

    /// <summary>
    /// Overwrites the stored entry without destroying an earlier effect; stores nothing when no
    /// particleEffect is assigned.
    /// </summary>
    private void SpawnParticles(PlayerData player)
    {
        if (particleEffect != null)
        {
            particles[player] = PrefabHelper.Instantiate(particleEffect, player.Transform.position);
            if (particlesMatchPlayerColour)
            {
                particles[player].GetComponent<ParticleSystem>().startColor = player.GraphicsData.CharacterData.Colour;
            }

            if (parentParticlesToPlayer)
            {
                // Parented so the effect follows the player; a delayed kill still destroys it
                // through the stored entry.
                particles[player].transform.parent = player.Transform;
            }
        }
    }
}
