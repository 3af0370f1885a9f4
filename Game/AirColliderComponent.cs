/*
 * Pushes players inside the attached Zone along a set direction on every physics step while the
 * object is active. The push gets weaker as the player's vertical distance from the emitter grows.
 * Players whose trampoline is active are handled differently: gravity is cancelled and downward
 * speed is damped within hoverHeight, which gives a capped hover. The first such frame sets
 * shouldFall, so later non-trampoline pushes start a routine that zeroes the player's vertical
 * velocity and clears the flag after hoverTime. The active state also drives the Zone's enabled
 * flag and any ParticleSystem on the object.
 */
using UnityEngine;
using System.Collections;

[LinkedDocumentation("https://docs.example/document/air-collider")]
[RequireComponent(typeof(Zone))]
public class AirColliderComponent : ToggledObject
{
    /// <summary>
    /// Fetched in Start. FixedUpdate resets its enabled flag to IsActive on every step, so a toggle
    /// takes effect at the next physics tick.
    /// </summary>
    private Zone zone;

    [Tooltip("What direction the wind would push.")]
    [SerializeField] private Vector2 direction = Vector2.up;

    [Tooltip("How strong the force of the wind is.")]
    [SerializeField] private float windForce = 1f;

    [Tooltip("A extra force that controls the slowing of the putty when they fall towards the plants.")]
    [SerializeField] private float slowingForce;

    [Tooltip("Height scaler that dictates how high above the air emitter the player will float")]
    [SerializeField] private float hoverHeight = 1f;

    [Tooltip("The period of time that the player 'hovers' before falling.")]
    [SerializeField] private float hoverTime = 1f;

    [Tooltip("Flag for if the player has just deactivated the trampoline and should hover/fall.")]
    [HideInInspector]
    [SerializeField] private bool shouldFall = false;

    protected override void OnActiveChanged(bool previousActiveState)
    {
        UpdateParticleSystemActive();
    }

    void OnValidate()
    {
        // Runs in the editor when inspector values change, so the particles follow the active flag
        // without entering play mode.
        UpdateParticleSystemActive();
    }

    void Start()
    {
        zone = GetComponent<Zone>();
        if (zone == null)
        {
            Debug.LogWarning(gameObject.name + " air collider is missing Zone component");
        }

        zone.enabled = IsActive;
    }

    void FixedUpdate()
    {
        zone.enabled = IsActive;

        if (IsActive)
        {
            foreach (PlayerData player in zone.OccupyingPlayers)
            {
                // Only the vertical gap counts, so a horizontal offset inside the zone does not
                // weaken the push.
                float distance = Mathf.Abs(transform.position.y - player.Transform.position.y);

                // If the player is jumping, use the full wind force
                if (!player.MovementData.TrampolineController.TrampolineActive)
                {
                    Vector2 antigravity = GetAntiGravityForce(player, distance);
                    // Inverse-square falloff on vertical distance: at distance 2 the push is a
                    // quarter of windForce, at 0.5 it is four times windForce, and
                    // closer than 0.5 (a player's radius) it stays at that.
                    Vector2 pushForce = (windForce * direction) / Mathf.Max(distance * distance, 0.25f);
                    // The anti-gravity term is added after the falloff, so distance does not scale
                    // it.
                    pushForce += antigravity;
                    player.PhysicsData.AddForce(pushForce);
                }
                else // if the player is charging their jump, limit their maximum height
                {
                    shouldFall = true;

                    if (distance < hoverHeight)
                    {
                        if (player.PhysicsData.Velocity.y < 0)
                        {
                            // Opposes downward speed with ten times its size; for example, a
                            // Velocity.y of -0.5 gives an upward force of 5.
                            player.PhysicsData.AddForce(new Vector2(0, -1 * player.PhysicsData.Velocity.y * 10));
                        }
                    }

                    // Cancels the player's gravity for as long as they stay in the zone with the
                    // trampoline active.
                    player.PhysicsData.AddForce(-player.PhysicsData.Gravity);
                }
            }
        }
    }

    Vector2 GetAntiGravityForce(PlayerData player, float playerDistanceFromGround)
    {
        // While shouldFall stays set, each call starts another copy of the routine, and each copy
        // zeroes vertical velocity. The flag clears only when a copy finishes after hoverTime.
        if (shouldFall)
        {
            StartCoroutine(GravityForceRoutine(player));
        }

        if (playerDistanceFromGround < hoverHeight)
        {
            // The slowingForce check avoids dividing by zero. For example, Gravity.y of -10,
            // Velocity.y of -2 and slowingForce of 4 give 10 * 0.5 = 5 upward, so faster falls get
            // more lift.
            if (player.PhysicsData.Velocity.y < 0 && slowingForce != 0)
            {
                return new Vector2(0, -1 * player.PhysicsData.Gravity.y * Mathf.Abs(player.PhysicsData.Velocity.y / slowingForce));
            }
        }
        else
        {
            if (player.PhysicsData.Velocity.y < 0)
            {
                // Above hoverHeight, a falling player has half of gravity cancelled; for example,
                // a Gravity.y of -10 gives +5.
                return new Vector2(0, -1 * player.PhysicsData.Gravity.y / 2);
            }
        }

        // Players who are rising get no extra lift, and neither do players below hoverHeight when
        // slowingForce is zero.
        return Vector2.zero;
    }

    IEnumerator GravityForceRoutine(PlayerData player)
    {
        player.PhysicsData.SetVerticalVelocity(0);
        yield return new WaitForSeconds(hoverTime);

        shouldFall = false;
    }

    void OnDrawGizmos()
    {
        if (IsActive)
        {
            Gizmos.color = Color.green;
        }
        else
        {
            Gizmos.color = Color.red;
        }

        Gizmos.DrawWireSphere(transform.position, 0.1f);
        // The ray runs along direction with length windForce / 5, so a unit direction with
        // windForce 5 draws one unit.
        Gizmos.DrawRay(transform.position, direction * windForce / 5f);
    }

    void UpdateParticleSystemActive()
    {
        var particleSystem = GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            var emission = particleSystem.emission;
            emission.enabled = IsActive;
            // playOnAwake is kept in step as well, so the particles do not start on their own when
            // the object next wakes while inactive.
            particleSystem.playOnAwake = IsActive;

            if (IsActive)
            {
                particleSystem.Play();
            }
            else
            {
                particleSystem.Stop();
            }
        }
    }
}
