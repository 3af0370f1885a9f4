/*
 * Grabs the first player to come within lockDistance of the lock point, snaps and locks them
 * there, attaches them to any parent moving platform, and registers the podium with the
 * SlingshotController. The held player stays until they jump. ReleasePlayer then unlocks them,
 * deregisters the podium, splits merged players and blocks re-grabbing for half a second. Its
 * required JumpTrigger is set to launch both players and is what the controller fires.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/slingshot-podium")]
[RequireComponent(typeof(JumpTrigger))]
public class SlingshotPodium : MonoBehaviour
{
    /// <summary>
    /// Occurs when the grab podium has locked a player position
    /// </summary>
    public readonly EventBroadcaster PositionLocked = new EventBroadcaster();

    [SerializeField]
    [Tooltip("The settings for this particular slingshot")]
    private SlingshotController.SlingshotPodiumSettings slingshotSettings;

    [SerializeField]
    [Tooltip("The distance from the lock position the player must be before they are grabbed and locked")]
    private float lockDistance;

    [SerializeField]
    [Tooltip("The relative position at which the player is locked to when held")]
    private Vector2 lockPosition;

    [SerializeField]
    [HideInInspector]
    private Vector2 slingshotMinPullBackPosition;

    [SerializeField]
    [HideInInspector]
    private Vector2 slingshotMaxPullBackPosition;
    
    private bool lockDisabled;
    private MovingPlatforms attachedMovingPlatform;
    
    /// <summary>
    /// Delay after a release during which FixedUpdate skips lock checks, so the released player is
    /// not grabbed again at once.
    /// </summary>
    private float UNLOCK_PLAYER_TIMEOUT = 0.5f;

    public SlingshotController.SlingshotPodiumSettings SlingshotSettings
    {
        get
        {
            return slingshotSettings;
        }
        set
        {
            slingshotSettings = value;
        }
    }

    public float LockDistance
    {
        get
        {
            return lockDistance;
        }
    }

    public Vector2 LockPosition
    {
        get
        {
            return lockPosition;
        }
        set
        {
            lockPosition = value;
        }
    }

    public Vector2 SlingshotMinPullBackPosition
    {
        get
        {
            return slingshotMinPullBackPosition;
        }
        set
        {
            slingshotMinPullBackPosition = value;
        }
    }

    public Vector2 SlingshotMaxPullBackPosition
    {
        get
        {
            return slingshotMaxPullBackPosition;
        }
        set
        {
            slingshotMaxPullBackPosition = value;
        }
    }

    public JumpTrigger JumpTrigger
    {
        get;
        private set;
    }

    public PlayerData HoldingPlayer
    {
        get;
        private set;
    }

    public CollisionDisabler CollisionDisabler
    {
        get;
        private set;
    }

    /// <summary>
    /// Does nothing when no player is held. The jump listener is removed before HoldingPlayer is
    /// cleared, so the same reference is unregistered.
    /// </summary>
    public void ReleasePlayer()
    {
        if (HoldingPlayer != null)
        {
            HoldingPlayer.MovementData.MovementEvents.PlayerJumped.RemoveListener(PlayerJumped);
            HoldingPlayer.PhysicsData.PositionLocked = false;

            if (attachedMovingPlatform != null)
            {
                attachedMovingPlatform.DeattachPlayer(HoldingPlayer);
            }

            HoldingPlayer = null;
            
            // Deregistering sets the controller to Inactive before the split, so the split
            // listener sees no charge to interrupt.
            PlayerInfo.Instance.SlingshotController.DeregisterSlingshotPodium();
            if (PlayerInfo.Instance.PlayersMerged)
            {
                PlayerInfo.Instance.MergeData.SplitPlayers();
            }

            lockDisabled = true;
            LifetimeManager.Instance.DelayedCallback(UNLOCK_PLAYER_TIMEOUT, () =>
            {
                lockDisabled = false;
            });
        }
    }

    /// <summary>
    /// The BothPlayers setting on the JumpTrigger is overwritten here regardless of its inspector
    /// value.
    /// </summary>
    private void Start()
	{
        CollisionDisabler = this.GetComponent<CollisionDisabler>();
        JumpTrigger = this.GetComponent<JumpTrigger>();
        JumpTrigger.BothPlayers = true;

        attachedMovingPlatform = GetComponentInParent<MovingPlatforms>();
    }

    /// <summary>
    /// Player one is checked first, so when both are in range, player one is grabbed.
    /// </summary>
    private void FixedUpdate()
    {
        if (HoldingPlayer == null && !lockDisabled)
        {
            CheckPlayerLock(PlayerInfo.Instance.PlayerOneData);
            if (HoldingPlayer == null)
            {
                CheckPlayerLock(PlayerInfo.Instance.PlayerTwoData);
            }
        }
    }

    private void CheckPlayerLock(PlayerData player)
    {
        // The lock point is lockPosition relative to the podium's world position; the player is
        // teleported exactly onto it.
        if (Vector2.Distance(player.Transform.position, lockPosition + (Vector2)transform.position) < lockDistance)
        {
            HoldingPlayer = player;
            player.Transform.position = lockPosition + (Vector2)transform.position;
            player.PhysicsData.PositionLocked = true; 

            if (attachedMovingPlatform != null)
            {
                attachedMovingPlatform.AttachPlayer(player);
            }

            // Stay here until the player jumps
            player.MovementData.MovementEvents.PlayerJumped.AddListener(PlayerJumped);
            PlayerInfo.Instance.SlingshotController.RegisterSlingshotPodiumReached(this);
            PositionLocked.Broadcast(player);
        }
    }

    /// <summary>
    /// Handler added in CheckPlayerLock; a jump by the held player releases it.
    /// </summary>
    private void PlayerJumped()
    {
        ReleasePlayer();
    }
}
