/*
 * Makes an object drop straight down after a delay once it is activated, and kills players who
 * touch it from chosen sides. Activation through the base class starts a pausable delay on
 * LifetimeManager, after which the rigidbody gets a downward velocity. Hitting the
 * DuelColliderChain layer, or the Environment layer after dropping more than 4 units, hides the
 * object and, if respawn is set, schedules ResetObject. Four broadcasters report the trigger, the
 * drop, the landing and the respawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An object that falls after a delay once triggered, killing the player on the configured sides
/// </summary>
[LinkedDocumentation("https://docs.example/falling-object")]
public class FallingObjectComponent : ToggledObject
{
    [SerializeField]
    [Tooltip("Time delay before object falls")]
    private float delay;

    [SerializeField]
    [Tooltip("The speed of the falling object")]
    private float fallSpeed;

    [SerializeField]
    [Tooltip("The Directions that the falling object can hurt the player")]
    private List<EnumDirection> killDirections = new List<EnumDirection>();

    [SerializeField]
    [Tooltip("Whether this falling object should respawn after it has fallen")]
    private bool respawn;

    [SerializeField]
    [Tooltip("The amount of time to wait before this object should respawn")]
    private float respawnTime = 1f;

    [SerializeField]
    [Tooltip("The particle effect to spawn when the player hits this surface (optional)")]
    private GameObject killParticleEffect;

    [SerializeField]
    [Tooltip("The kill particles matche the colour of the player")]
    private bool killParticlesMatchPlayerColour;

    private BoxCollider2D boxCollider;
    private Rigidbody2D body;
    private Vector2 startPosition;
    /// <summary>
    /// True from the end of the delay until the object lands; trigger contacts are ignored while it
    /// is false.
    /// </summary>
    private bool falling;
    private Animator animator;

    private PauseControl pauseControl;

    public readonly EventBroadcaster Respawn = new EventBroadcaster();
    public readonly EventBroadcaster FallTriggered = new EventBroadcaster();
    public readonly EventBroadcaster Fall = new EventBroadcaster();
    public readonly EventBroadcaster HitGround = new EventBroadcaster();

    /// <summary>
    /// Puts the object back in the start position
    /// </summary>
    public void ResetObject()
    {
        if (!this.gameObject.activeInHierarchy)
        {
            transform.position = startPosition;
            gameObject.SetActive(true);
            body.velocity = Vector2.zero;
            IsActive = false;
            falling = false;
            if(animator != null) animator.enabled = false;
            Respawn.Broadcast(null);
        }
    }

    private void Start()
    {
        pauseControl = PauseControl.Instance;
        boxCollider = GetComponent<BoxCollider2D>();
        body = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        // Respawns return the object to where it stood when Start ran.
        startPosition = transform.position;
    }

    /// <summary>
    /// Only reacts while active and falling. The first landing case clears falling, so both cases
    /// can never run for the same contact.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collider)
    {
        // Landing on the DuelColliderChain layer also asks MergeData to split the players.
        if (IsActive && falling && LayerMask.NameToLayer("DuelColliderChain") == collider.gameObject.layer)
        {
            PlayerInfo.Instance.MergeData.SplitPlayers();
            falling = false;
            gameObject.SetActive(false);
            if (animator != null) animator.enabled = false;
            HitGround.Broadcast(null);
            // The respawn delay pauses along with the game.
            if (respawn) LifetimeManager.Instance.PausableDelayedCallback(respawnTime, ResetObject);
        }

        // Environment contacts are ignored until the object is more than 4 units from
        // startPosition.
        if (IsActive && falling && Vector2.Distance(startPosition, transform.position) > 4f && LayerMask.NameToLayer("Environment") == collider.gameObject.layer)
        {
            falling = false;
            gameObject.SetActive(false);
            if (animator != null) animator.enabled = false;
            HitGround.Broadcast(null);
            if (respawn) LifetimeManager.Instance.PausableDelayedCallback(respawnTime, ResetObject);
        }
    }

    /// <summary>
    /// Kills the touching player if it is on one of the configured sides, and spawns the optional
    /// particle effect at that player's position, tinted with the player's colour when that option
    /// is set.
    /// </summary>
    private void OnBlobTriggerEnter(BlobTriggerCollision collision)
    {
        if (IsCollisionOnKillingSide(collision))
        {
            collision.PlayerData.GameplayData.KillPlayer();
            if (killParticleEffect != null)
            {
                var effect = DaltaFen.Helper.PrefabHelper.Instantiate(killParticleEffect, collision.PlayerData.Transform.position);
                if (killParticlesMatchPlayerColour)
                {
                    effect.GetComponent<ParticleSystem>().startColor = collision.PlayerData.GraphicsData.CharacterData.Colour;
                }
            }
        }
    }

    /// <summary>
    /// Action to perform when the active state changes
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState)
    {
        if(previousActiveState == false)
        {
            LifetimeManager.Instance.StartCoroutine(WaitForDelay(delay));
            FallTriggered.Broadcast(null);
        }
    }

    /// <summary>
    /// Counts only unpaused frame time. Example: a delay of 1 with half a second of pause in the
    /// middle drops the object after about 1.5 seconds of real time. A delay of 0 or less drops it
    /// on the first step.
    /// </summary>
    private System.Collections.IEnumerator WaitForDelay(float delay)
    {
        var time = 0f;
        while (time < delay)
        {
            while (pauseControl.IsPaused)
            {
                yield return null;
            }

            time += Time.deltaTime;
            yield return null;
        }

        if (animator != null) animator.enabled = false;

        body.velocity = new Vector2(0, -Mathf.Abs(fallSpeed));
        falling = true;
        Fall.Broadcast(null);
    }

    /// <summary>
    /// Whether the player collided on the correct side
    /// </summary>
    private bool IsCollisionOnKillingSide(BlobTriggerCollision collision)
    {
        if(killDirections.Contains(EnumDirection.Up))
        {
            if (collision.PlayerData.Transform.position.y > transform.position.y)
            {
                return true;
            }
        }

        if (killDirections.Contains(EnumDirection.Down))
        {
            if (collision.PlayerData.Transform.position.y < transform.position.y)
            {
                return true;
            }
        }

        if (killDirections.Contains(EnumDirection.Left))
        {
            if (collision.PlayerData.Transform.position.x < transform.position.x)
            {
                return true;
            }
        }

        if (killDirections.Contains(EnumDirection.Right))
        {
            if (collision.PlayerData.Transform.position.x > transform.position.x)
            {
                return true;
            }
        }

        return false;
    }
}
