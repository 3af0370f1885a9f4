/*
 * Pushes players in a zone with a configurable force every frame while active. A player is skipped
 * if they are inside any safe zone, or, when required, if the line to the force origin is blocked.
 * Otherwise the force may be scaled to hold them at a hover distance, and an axis is dropped once
 * their speed on it passes the cap. The zone also enables snow particles and rumbles at most every
 * 0.2 s per player. Force can be changed at runtime, as StormEmitter does.
 */
using System.Collections.Generic;
using UnityEngine;

[LinkedDocumentation("https://docs.example/force-push-zone")]
[RequireComponent(typeof(Zone))]
public class ForcePushZone : ToggledObject {
    [SerializeField]
    [Tooltip("The force vector to apply to the player while their in this zone")]
    private Vector2 force;
    public Vector2 Force {
        get {
            return force;
        }
        set {
            force = value;
        }
    }
    [SerializeField]
    [Tooltip("The max speed the player can move before this zone stops applying additional force")]
    private float maxSpeed;
    [SerializeField]
    [Tooltip("The speed at which the blob attains a hover when hover is enabled")]
    private float hoverSpeed = 1.0f;
    [SerializeField]
    [Tooltip("Whether the blob should be hovered at a certain position above the emitter")]
    private bool hover;
    public bool Hover {
        get {
            return hover;
        }
    }
    [SerializeField]
    [Tooltip("If using 'hover', the origin from where the distance is measured")]
    private Vector2 forceOrigin;
    public Vector2 ForceOrigin {
        get {
            return forceOrigin;
        }
        set {
            forceOrigin = value;
        }
    }
    [SerializeField]
    [Tooltip("If using 'hover' the distance away from the force origin the player should hover")]
    private float hoverDist;
    public float HoverDist {
        get {
            return hoverDist;
        }
    }
    [SerializeField]
    [Tooltip("Whether this zone requires line of sight between the force origin and the blob before it will push them")]
    private bool requiresLineOfSight = true;
    [SerializeField]
    [Tooltip("Whether this should activate the players snow particles")]
    private bool showPlayerSnowParticles;
    [SerializeField]
    [Tooltip("List of zones that while the players are inside, the force zone does not activate")]
    private List<Zone> safeZones = new List<Zone>();

    private Zone zone;
    /// <summary>
    /// Per-axis caps taken from the force direction times maxSpeed, made positive, e.g. force
    /// (0,10) and maxSpeed 5 give (0,5). They are computed once in Start, so later changes to Force
    /// leave them as they are.
    /// </summary>
    private Vector2 maxSpeedVec;
    private BoxCollider2D collider;
    private int lineOfSightMask;

    /// <summary>
    /// Both players are seeded at zero in Start; the lookup in Update expects an entry for every
    /// occupying player.
    /// </summary>
    private Dictionary<PlayerData, float> vibrationEventTimes = new Dictionary<PlayerData, float>();

    public bool HasLineOfSight(PlayerData player) {
        // Linecasts from the player to the collider centre offset by forceOrigin, against
        // environment and platform layers only.
        RaycastHit2D[] hits = Physics2D.LinecastAll(player.Transform.position, collider.bounds.center + (Vector3)forceOrigin, lineOfSightMask);
        //Loop through all the raycast hits and see if they match the storm emitter or the player or the child storm, then we have line of sight
        foreach (RaycastHit2D hit in hits) {
            // A hit on anything other than this object or its parent blocks the push.
            if (hit.collider.gameObject != gameObject && (transform.parent == null || hit.collider.gameObject != transform.parent.gameObject)) {
                return false;
            }
        }

        return true;
    }

    private void Start() {
        zone = GetComponent<Zone>();
        collider = GetComponent<BoxCollider2D>();
        maxSpeedVec = force.normalized * maxSpeed;
        maxSpeedVec.x = Mathf.Abs(maxSpeedVec.x);
        maxSpeedVec.y = Mathf.Abs(maxSpeedVec.y);

        // Each layer index becomes a single bit, and the bits are OR-ed into one mask.
        int environmentMask = 1 << LayerMask.NameToLayer("Environment");
        int mergeTargetMask = 1 << LayerMask.NameToLayer("MergeTarget");
        int platformPlayerOneMask = 1 << LayerMask.NameToLayer("PlayerOnePlatform");
        int platformPlayerTwoMask = 1 << LayerMask.NameToLayer("PlayerTwoPlatform");
        int platformNeutralMask = 1 << LayerMask.NameToLayer("NeutralPlatform");
        lineOfSightMask = environmentMask | mergeTargetMask | platformPlayerTwoMask | platformPlayerOneMask | platformNeutralMask;

        vibrationEventTimes[PlayerInfo.Instance.PlayerOneData] = 0;
        vibrationEventTimes[PlayerInfo.Instance.PlayerTwoData] = 0;
    }

    private void Update() {
        if (IsActive) {
            List<PlayerData> occupyingPlayers = zone.OccupyingPlayers;
            for (int i = 0; i < occupyingPlayers.Count; i++) {
                PlayerData player = occupyingPlayers[i];

                bool safe = false;
                // Being in any one safe zone exempts the player for this frame.
                for (int j = 0; j < safeZones.Count; j++) {
                    if (safeZones[j].OccupyingPlayers.Contains(player)) {
                        safe = true;
                        break;
                    }
                }
                if (safe) {
                    continue;
                }

                if (requiresLineOfSight && !HasLineOfSight(player)) {
                    continue;
                }

                Vector2 pushForce = force;
                // Scales the force by the speed needed to reach the hover distance. E.g. hoverDist
                // 4, distance 3, hoverSpeed 1 and vertical speed 0.5 give a factor of 0.5. The
                // distance is 2D but only vertical speed is compared, and the clamp to ±2 allows
                // the force to reverse.
                if (hover) {
                    float currentSpeed = player.PhysicsData.Velocity.y;
                    float distToHover = Vector2.Distance(collider.bounds.center + (Vector3)forceOrigin, player.Transform.position);
                    float distToMove = hoverDist - distToHover;
                    float targetSpeed = distToMove * hoverSpeed;
                    float speedToAdd = targetSpeed - currentSpeed;
                    speedToAdd = Mathf.Clamp(speedToAdd, -2, 2);
                    pushForce *= speedToAdd;
                }

                Vector2 currentVel = player.PhysicsData.Velocity;
                // An axis is dropped when speed on it exceeds the cap in either direction, whether
                // the push would speed it up or slow it down.
                if (currentVel.x > maxSpeedVec.x || currentVel.x < -maxSpeedVec.x) {
                    pushForce.x = 0;
                }
                if (currentVel.y > maxSpeedVec.y || currentVel.y < -maxSpeedVec.y) {
                    pushForce.y = 0;
                }

                player.PhysicsData.AddForce(pushForce, ForceMode2D.Force);

                // The 0.1 threshold uses the configured force, not the scaled or capped push, so
                // particles and rumble continue even when the push was zeroed.
                float forceMagnitude = force.magnitude;

                if (showPlayerSnowParticles && forceMagnitude > 0.1f) {
                    player.GraphicsData.SnowParticles.EnableEmission(true, force);
                }

                // Rumbles at most once per 0.2 s per player, and not while paused.
                if (Time.time - vibrationEventTimes[player] > 0.2f && !PauseControl.Instance.IsPaused && forceMagnitude > 0.1f) {
                    SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.1f, 0, 0.2f, SwitchVibrationEvent.DropoffType.None));
                    vibrationEventTimes[player] = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Left empty; Update reads IsActive directly.
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState) {

    }

    private void OnDrawGizmos() {
        if (hover) {
            // Fetched here because gizmos can be drawn before Start has run.
            if (collider == null) {
                collider = GetComponent<BoxCollider2D>();
            }

            Gizmos.color = Color.cyan;
            // Draws a horizontal line across the zone at the hover height above the force origin,
            // lowered by 0.75.
            float y = collider.bounds.center.y + forceOrigin.y + (hoverDist) - 0.75f;
            Gizmos.DrawLine(new Vector3(collider.bounds.center.x - collider.bounds.extents.x, y), new Vector3((collider.bounds.center.x + collider.bounds.extents.x), y));
        }
    }
}
