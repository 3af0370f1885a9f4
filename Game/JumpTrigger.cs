/*
 * Applies a launch velocity to one or both players when triggered, and can recompute that velocity
 * so the player reaches a fixed point of the designed arc. ActivateJump picks the targets,
 * launches each through ActivteJumpForPlayer, then disables player collisions for the isolation
 * time and broadcasts JumpTriggered. Each per-player launch sets the velocity, suppresses other
 * forces for forceIsolationTime through a delayed callback, and queues a vibration tap.
 * SlingshotController overwrites JumpVelocity and ForceIsolationTime before calling ActivateJump
 * and restores them afterwards.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/jump-trigger")]
public class JumpTrigger : TriggerableObject
{

    [SerializeField]
    [Tooltip("Whether both players will shot in the jump")]
    private bool bothPlayers;

    [SerializeField]
    [Tooltip("The target player to activate the jump for. (Not required if both players)")]
    private GameObject player;

    [SerializeField]
    [Tooltip("The velocity that will be applied to each blob when the jump is initiated")]
    private Vector2 jumpVelocity;

    [SerializeField]
    [Tooltip("The amount of time in seconds for which no other foces can interact with the player (no player control, or speed limiter)")]
    private float forceIsolationTime;

    [SerializeField]
    [Tooltip("If true, will change the velocity to compensate for the players current position so they will hit the indicated jump target point. Only occures when the \n" +
             "               jump force is triggered and the player is not at the expected jump origin point")]
    private bool adjustCourse;

    /// <summary>
    /// Course adjustment divides by this value, so it needs to be nonzero whenever adjustCourse is
    /// set.
    /// </summary>
    [SerializeField]
    [Tooltip("The time point along the jump that is considered the target of the jump, will be used of 'AdjustCourse' is true, attempting to make this the final point of the jump.")]
    private float jumpTargetTime;

    [SerializeField]
    [Tooltip("The offset of the origin of the jump from its current position")]
    private Vector2 jumpOriginOffset;

    [SerializeField]
    [Tooltip("if true, the x veloctiy of the bounce will be reversed if the players jump on this backwards. Basically bounces the players in the direction they jump on it")]
    private bool biDirectionalPlayerBounce;

    [SerializeField]
    [Tooltip("Simply used to set the lenght of the displayed jump path in the editor")]
    private float editorJumpPathLength = 3;

    /// <summary>
    /// Occurs when the jump is triggered
    /// </summary>
    public readonly EventBroadcaster JumpTriggered = new EventBroadcaster();

    public bool BothPlayers
    {
        get
        {
            return this.bothPlayers;
        }
        set
        {
            this.bothPlayers = value;
        }
    }

    public GameObject Player
    {
        get
        {
            return this.player;
        }
        set
        {
            this.player = value;
        }
    }

    public Vector2 JumpVelocity
    {
        get
        {
            return this.jumpVelocity;
        }
        set
        {
            this.jumpVelocity = value;
        }
    }

    public float ForceIsolationTime
    {
        get
        {
            return forceIsolationTime;
        }
        set
        {
            forceIsolationTime = value;
        }
    }

    public bool AdjustCourse
    {
        get
        {
            return adjustCourse;
        }
        set
        {
            adjustCourse = value;
        }
    }

    public float JumpTargetTime
    {
        get
        {
            return jumpTargetTime;
        }
        set
        {
            jumpTargetTime = value;
        }
    }

    public Vector2 JumpOriginOffset
    {
        get
        {
            return jumpOriginOffset;
        }
    }

    public float EditorJumpPathLength
    {
        get
        {
            return this.editorJumpPathLength;
        }
        set
        {
            this.editorJumpPathLength = value;
        }
    }

    public override void TriggerObject()
    {
        ActivateJump();
    }

    /// <summary>
    /// Merged players are launched together even when BothPlayers is false; otherwise only the one
    /// assigned player is looked up. Collision disabling happens once per call, after all launches.
    /// </summary>
    public void ActivateJump()
    {
        if (BothPlayers || PlayerInfo.Instance.PlayersMerged)
        {
            ActivteJumpForPlayer(PlayerInfo.Instance.PlayerOneData);
            ActivteJumpForPlayer(PlayerInfo.Instance.PlayerTwoData);
        }
        else
        {
            ActivteJumpForPlayer(PlayerInfo.Instance.GetPlayerData(player));
        }

        if (forceIsolationTime > 0)
        {
            PlayerInfo.Instance.TemporarilyDisablePlayerCollisions(forceIsolationTime);
        }

        JumpTriggered.Broadcast();
    }

    public void ActivteJumpForPlayer(PlayerData player)
    {
        Vector3 velocity;

        if (adjustCourse)
        {
            // Finds where the designed arc from the jump origin (podium position plus
            // jumpOriginOffset) is at jumpTargetTime, subtracts the player's actual offset from
            // that origin, and solves p = v t + ½ g t² for v. Example: jumpVelocity (2,6), gravity
            // (0,-10), t 1 gives an arc offset of (2,1); a player 0.5 left of the origin needs
            // (2.5,1), so the velocity becomes (2.5,6).
            Vector2 gravity = player.PhysicsData.Gravity;
            Vector2 offset = jumpVelocity * jumpTargetTime + 0.5f * gravity * jumpTargetTime * jumpTargetTime;
            offset -= (Vector2)(player.Transform.position - (transform.position + (Vector3)jumpOriginOffset));
            velocity = -((gravity * jumpTargetTime * jumpTargetTime - 2 * offset) / (2 * jumpTargetTime));
        }
        else
        {
            velocity = jumpVelocity;
        }

        // The horizontal launch is mirrored only when the player's current x velocity opposes it;
        // a player with zero x velocity keeps the configured direction.
        if(biDirectionalPlayerBounce)
        {
            Vector2 playerVelocity = player.PhysicsData.Velocity;
            if ((playerVelocity.x < 0 && velocity.x > 0) || (player.PhysicsData.Velocity.x > 0 && velocity.x < 0))
            {
                velocity.x = velocity.x * -1;
            }
        }

        player.PhysicsData.SetVelocity(velocity);
        // The closure captures this player, so each launched player gets its own timer to clear
        // StopForces.
        if(forceIsolationTime > 0)
        {
            player.PhysicsData.StopForces = true;
            LifetimeManager.Instance.DelayedCallback(forceIsolationTime, 
            () =>
            {
                player.PhysicsData.StopForces = false;
            });
        }

        SwitchVibrationController.Instance.AddEvent(player, SwitchVibrationEventPresets.SingleTapHighFreq);
    }

    /// <summary>
    /// Uses the configured jumpVelocity scaled by forceScale and skips course adjustment, the
    /// bidirectional bounce, isolation and the JumpTriggered event.
    /// </summary>
    public void ActivateJumpForRigidBody(Rigidbody2D body, float forceScale)
    {
        Vector3 force = jumpVelocity;
        body.velocity = force * forceScale;
    }

    /// <summary>
    /// Editor hook that clamps negative isolation times to zero, so the later &gt; 0 checks treat
    /// them as no isolation.
    /// </summary>
    private void OnValidate()
    {
        if(this.forceIsolationTime < 0)
        {
            this.forceIsolationTime = 0;
        }
    }
}
