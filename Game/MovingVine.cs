/*
 * Drives a vine that slides between its starting position and an offset end position, either on a
 * timed loop or when players attach to and detach from a MergeTarget found under it. Start picks
 * one mode from the inspector flags and wires listeners that call MoveToPoint. MoveToPoint only
 * sets a target and the moving flag; Update then eases toward that target with SmoothDamp until
 * within 0.1 units. An optional boost pushes players off along a set angle when they jump away.
 * Movement, waits and the animator all halt while PauseControl reports a pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaltaFen;
using DaltaFen.Extensions;

public class MovingVine : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The final position of the vine to move to")]
    private Vector2 endPosition = new Vector2(5f, 0f);

    [SerializeField]
    [Tooltip("Whether the vine should only move to the position when a player is attached")]
    private bool waitForPlayer = true;
    
    [SerializeField]
    [Tooltip("Whether the vine should wait for both players to be attached before moving")]
    private bool waitForBothPlayers = false;
    
    [SerializeField]
    [Tooltip("Whether to move back and forth when a player is holding on")]
    private bool moveBackForthWithPlayer = false;
    
    /// <summary>
    /// Becomes a SmoothDamp smooth time of 3 / speed, so speed 6 gives about half a second to close
    /// the gap.
    /// </summary>
    [SerializeField]
    [Tooltip("The speed at which the vine moves")]
    private float speed = 0f;
    
    [SerializeField]
    [Tooltip("If doesn't wait for player, the amount of time the vine should wait at start and end positions before moving again")]
    private float waitTime;
    
    [SerializeField]
    [Tooltip("The extra boost a player recieves when they jump off this vine")]
    private float playerBoost = 0f;
    
    [SerializeField]
    [Tooltip("The angle the boost is applied to the player when they jump off")]
    private float boostAngle = 0f;

    /// <summary>
    /// SmoothDamp's running velocity, carried between frames by ref.
    /// </summary>
    private Vector2 velocity;
    /// <summary>
    /// True from MoveToPoint until Update finds the vine within 0.1 units of targetPoint; the timed
    /// loop polls it.
    /// </summary>
    private bool moving;
    private Vector2 targetPoint;
    private Vector2 startPoint;
    private bool playerMerged = false;
    /// <summary>
    /// The last player to attach, tracked only when boosting is on, so the partner can be boosted
    /// when the pair splits.
    /// </summary>
    private PlayerData mergedPlayer;
    private PauseControl pauseControl;
    private Animator animator;
    
    public Vector2 EndPosition
    {
        get
        {
            return endPosition;
        }
        set
        {
            endPosition = value;
        }
    }

    void Start()
    {
        pauseControl = PauseControl.Instance;

        animator = GetComponentInChildren<Animator>();

        // Captured once here; every return move, and the end point in the player-driven modes, is
        // relative to it.
        startPoint = transform.position;
        
        // Register listeners
        var mergeTarget = GetComponentInChildren<MergeTarget>();

        // Utilise player boost events
        if(playerBoost > 0)
        {
            // Track merged player
            mergeTarget.PlayerMerged.AddListener((p) => mergedPlayer = (PlayerData)p);
            
            // Apply boost when a  player jumps off
            mergeTarget.PlayerSplit.AddListener((p) => {
                var playerData = (PlayerData)p;
                
                ApplyPlayerBoost(playerData);
                
                // If the jumping player was merged with the other player, both are boosted.
                if(playerData.State.MergedToOtherPlayer)
                {
                    ApplyPlayerBoost(PlayerInfo.Instance.GetOtherPlayerData(playerData));
                }

                // Cleared so that a later split of the two players no longer boosts anyone through
                // this vine.
                mergedPlayer = null;
            });
            
            // Boost if the players split off the other players gets boosted and the disable collision
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => {
                if(mergedPlayer != null)
                {
                    // The partner of the player on the vine is boosted, and player collisions are
                    // briefly disabled so the pair can separate.
                    ApplyPlayerBoost(PlayerInfo.Instance.GetOtherPlayerData(mergedPlayer), true);
                }
            });
        }

        // The modes are exclusive: waiting for both players takes precedence over waiting for one,
        // and the timed loop runs only when neither flag is set.
        if(waitForBothPlayers)
        {
            // Track if a player is attached and move if we have both players and the attached player
            mergeTarget.PlayerMerged.AddListener(() =>
            {
                playerMerged = true;
                CheckMoveWaitBothPlayers();
            });

            // Otherwise move back immediately
            mergeTarget.PlayerSplit.AddListener(() =>
            {
                playerMerged = false;
                CheckMoveWaitBothPlayers();
            });

            PlayerInfo.Instance.MergeData.PlayersMerged.AddListener(() => CheckMoveWaitBothPlayers());

            // A split between the players passes justSplit, which forces the vine back to its
            // start whatever the merge flags report.
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => CheckMoveWaitBothPlayers(true));
        }
        else if (waitForPlayer)
        {
            mergeTarget.PlayerMerged.AddListener(() =>
            {
                playerMerged = true;
                MoveToPoint(endPosition + startPoint);
            });

            mergeTarget.PlayerSplit.AddListener((p) =>
            {
                playerMerged = false;
                MoveToPoint(startPoint);
            });
        }
        else
        {
            // With no player condition, the vine cycles on its own for the object's lifetime.
            StartCoroutine(MoveRoutine());
        }
    }

    void Update()
    {
        // Freezes the animation while paused and restores normal speed otherwise.
        animator.speed = pauseControl.IsPaused ? 0 : 1;

        if (!pauseControl.IsPaused)
        {
            if (moving)
            {
                var dist = Vector2.Distance(transform.position, targetPoint);
                
                // If near end point
                if(dist < 0.1f)
                {
                    // Stops within 0.1 units rather than exactly on the target, because SmoothDamp
                    // only approaches it.
                    moving = false;
                }
                // Else move towards
                else
                {
                    // With speed 1 the smooth time is 3 seconds; the max speed is unbounded.
                    transform.position = Vector2.SmoothDamp(transform.position, targetPoint, ref velocity, 3f / speed, float.MaxValue, Time.deltaTime);
                }
            }
            // Otherwise if can move back and forth when players attached
            else if (moveBackForthWithPlayer)
            {
                // Only re-evaluated once the vine has stopped. A player must be on the vine, and
                // in both-players mode the players must also be merged together; otherwise
                // waitForPlayer alone decides.
                var shouldMove = playerMerged && (waitForBothPlayers ? PlayerInfo.Instance.MergeData.PlayersCurrentlyMerged : waitForPlayer);

                // If we should move
                if (shouldMove)
                {
                    // Move back and forth
                    if(Vector2.Distance(startPoint, transform.position) < Vector2.Distance(endPosition + startPoint, transform.position))
                    {
                        MoveToPoint(endPosition + startPoint);
                    }
                    else
                    {
                        MoveToPoint(startPoint);
                    }
                }
            }
        }
    }

    private void ApplyPlayerBoost(PlayerData player, bool disableCollision = false)
    {
        // Only the sign of horizontal velocity matters: boostAngle 30 gives 30 degrees when moving
        // right and 150 degrees otherwise.
        var isMovingUp = player.PhysicsData.Velocity.x > 0;

        var angle = (isMovingUp ? boostAngle : (180f - boostAngle)) * Mathf.Deg2Rad;

        var direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

        // Applied as an impulse of magnitude playerBoost along the unit direction.
        player.PhysicsData.AddForce(direction * playerBoost, ForceMode2D.Impulse);

        if (disableCollision) PlayerInfo.Instance.TemporarilyDisablePlayerCollisions(0.2f);
    }
    
    private void CheckMoveWaitBothPlayers(bool justSplit = false)
    {
        // Goes to the end only when a player is on the vine, the players are merged and the call
        // did not come from a split; every other combination sends it back.
        if(playerMerged && PlayerInfo.Instance.PlayersMerged && !justSplit)
        {
            MoveToPoint(endPosition + startPoint);
        }
        else
        {
            MoveToPoint(startPoint);
        }
    }

    /// <summary>
    /// Moves nothing itself; Update performs the motion on later frames.
    /// </summary>
    private void MoveToPoint(Vector2 point)
    {
        moving = true;
        targetPoint = point;
    }

    private IEnumerator MoveRoutine()
    {
        while(true)
        {
            yield return Wait(waitTime);

            // The end point is taken from the current position, which after a return trip is
            // within 0.1 units of startPoint.
            MoveToPoint(endPosition + (Vector2)transform.position);

            // Polls each frame until Update clears moving on arrival.
            while(moving) { yield return null; }

            yield return Wait(waitTime);

            MoveToPoint(startPoint);

            while (moving) { yield return null; }
        }
    }

    private IEnumerator Wait(float time)
    {
        // Accumulates only unpaused frame time, so pauses lengthen the wait; a time of zero or
        // less returns immediately.
        var currentTime = 0f;
        while (currentTime < time)
        {
            while (pauseControl.IsPaused) { yield return null; }

            currentTime += Time.deltaTime;

            yield return null;
        }
    }

    void OnDrawGizmos()
    {
        var mergeTarget = GetComponentInChildren<MergeTarget>();

        // Converts the merge target's local offset into this object's scale, so the drawn path
        // shows where the attached player travels.
        var mergeOffset = (Vector2)((mergeTarget.transform.localPosition.x * transform.localScale.x) * Vector2.right) + (Vector2)((mergeTarget.transform.localPosition.y * transform.localScale.y) * Vector2.up);

        var worldEndPoint = endPosition + (Vector2)transform.position;

        Gizmos.color = Color.green;

        Gizmos.DrawWireSphere(worldEndPoint + mergeOffset, 2f);

        Gizmos.DrawLine((Vector2)transform.position + mergeOffset, worldEndPoint + mergeOffset);

        Gizmos.color = Color.red;

        var angle = boostAngle * Mathf.Deg2Rad;

        // The red line shows the boost direction for a player moving right, with length
        // playerBoost / 3.
        Gizmos.DrawLine(mergeTarget.transform.position, mergeTarget.transform.position + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * playerBoost / 3f);
    }
}
