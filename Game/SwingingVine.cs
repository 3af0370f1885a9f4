using DaltaFen.Extensions;
using UnityEngine;

/// <summary>
/// A gameplay element that allows a player to grab on to the vine and swing around.
/// Must attach a MergeTarget component to an object so that the players can grab on to the vine
///
/// To use this component you must have the following values set correctly
/// MergeTarget - Must attach a MergeTarget component to an object so that the players can grab on to the vine.
///               When the player is merged to the vine, this also enables the active chain 
/// startAngle - The starting angle of the vine
/// endAngle   - The ending angle of the vine
/// </summary>
public class SwingingVine : MonoBehaviour
{
    // The max force the arms can correct
    private const float MaxCorrectionForce = 1.0f;

    // How far the player stays away from the trigger (Fake chain system)
    private const float HangDistance = 5.0f;
    /// <summary>
    /// The second player hangs this far from the first player, not from the vine. See
    /// GetSecondLockedPlayerTargetPos.
    /// </summary>
    private const float SecondPlayerHangDistance = 3.0f;

    // The total amount of time it takes for the player's position (when getting merged) to lerp to the final position
    private const float MoveToTargetPosTotalTime = 0.1f;

    // The distance from a start/end angle to assume the player is at the start/end of their swing
    private const float SwingEndJumpDistance = 24f;

    public readonly EventBroadcaster VineGrabbed = new EventBroadcaster();

    [SerializeField, Tooltip("The speed of the swing")]
    private float speed = 1;

    [SerializeField, Tooltip("The start angle of the swing")]
    private float startAngle = 225;

    [SerializeField, Tooltip("The end angle of a swing")]
    private float endAngle = 315;

    [SerializeField, Tooltip("The optional offset angle that the player is boosted when they let go")]
    private float boostAngleOffset = 0f;

    /// <summary>
    /// Added to the time fed into GetSwingAmount, so the hanging player runs this many seconds
    /// ahead of the vine's own phase, or behind it if negative.
    /// </summary>
    [SerializeField, Tooltip("The amount of offset to try and place the swinging player in relation to the vine")]
    private float playerOffset = 1;

    [SerializeField, Tooltip("The amount of offset for the player merged to the currently merged player")]
    private float secondPlayerOffset = 1;

    [SerializeField, Tooltip("The amount of boost the player receives when they let go of the vine")]
    private float playerBoost = 10;

    private const float VibrationAmount = 0.6f;

    // The target merge point
    private MergeTarget mergeTarget;

    // The player that is currently merged with this vine
    private PlayerData lockedPlayer;
    private PlayerData secondLockedPlayer;

    // The current angle of the swing
    private float currentAngle;
    private float moveToPosTimer;
    private float moveToPosFullTime;
    private Vector2 moveStartPos;

    private float secondMoveToPosTimer;
    private float secondMoveToPosFullTime;
    private Vector2 secondStartPos;

    private bool swingingForward = false;

    private SwitchVibrationEvent vibrationEvent;

    private PauseControl pauseControl;

    private Animator animator;

    /// <summary>
    /// Total time spent paused. It is subtracted from Time.time so the swing resumes from the phase
    /// it stopped at instead of jumping.
    /// </summary>
    private float pauseTimeOffset;

    private void Start()
    {
        pauseControl = PauseControl.Instance;
        animator = GetComponentInChildren<Animator>();
        TransformExtensions.SetRotation(transform, startAngle);

        mergeTarget = GetComponentInChildren<MergeTarget>();
        mergeTarget.SetSwingingVineTarget();

        mergeTarget.PlayerMerged.AddListener(data =>
        {
            lockedPlayer = (PlayerData) data;
            moveToPosTimer = 0;
            // Blend time scales with distance at 0.1 s per unit, so a grab 5 units from the target
            // takes 0.5 s. At zero distance the player is pinned from the first step.
            moveToPosFullTime = MoveToTargetPosTotalTime * Vector2.Distance(lockedPlayer.Transform.position,
                                    GetLockedPlayerTargetPos());
            moveStartPos = lockedPlayer.Transform.position;

            // Keeps the chain length equal to the radius used by GetLockedPlayerTargetPos, so the
            // chain and the forced position agree.
            lockedPlayer.MovementData.MergeController.ActiveChain.ChainDistance = HangDistance;

            VineGrabbed.Broadcast(null);
        });

        mergeTarget.PlayerSplit.AddListener(data =>
        {
            // This must run before lockedPlayer is cleared, because the unmerged branch launches
            // lockedPlayer. Player collisions are then off for 0.2 s.
            ApplyPlayerBoost(false, true);

            lockedPlayer = null;
            secondLockedPlayer = null;

            if (vibrationEvent != null)
            {
                vibrationEvent.MarkFinished();
                vibrationEvent = null;
            }
        });

        PlayerInfo.Instance.MergeData.PlayersMerged.AddListener(() =>
        {
            // Only a merge made while someone is on the vine attaches the other player to it.
            if (lockedPlayer != null)
            {
                secondLockedPlayer = PlayerInfo.Instance.GetOtherPlayerData(lockedPlayer);
                secondLockedPlayer.MovementData.MergeController.ActiveChain.ChainDistance = SecondPlayerHangDistance;

                secondStartPos = secondLockedPlayer.Transform.position;
                secondMoveToPosTimer = 0;
                secondMoveToPosFullTime = MoveToTargetPosTotalTime * Vector2.Distance(
                                              secondLockedPlayer.Transform.position,
                                              GetSecondLockedPlayerTargetPos());
            }
        });

        PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() =>
        {
            if (secondLockedPlayer != null)
            {
                // Only the player hanging off the first one is launched. The first player stays on
                // the vine.
                ApplyPlayerBoost(true);

                secondLockedPlayer = null;
            }

            // The vibration event ends on either kind of split. The next physics step with a
            // player still on the vine creates a new one.
            if (vibrationEvent != null)
            {
                vibrationEvent.MarkFinished();
                vibrationEvent = null;
            }
        });
    }

    private void FixedUpdate()
    {
        // While paused, the swing phase and animator are frozen and players are not moved.
        if (pauseControl.IsPaused)
        {
            pauseTimeOffset += Time.deltaTime;
            animator.speed = 0;
            return;
        }

        animator.speed = 1;

        var oldAngle = currentAngle;

        // Zero offset, so this is the vine's own phase. It sets both the vine angle and the
        // vibration strength.
        float player1SwingAmount = GetSwingAmount(0);

        // Set the angle of the swing
        currentAngle = Mathf.Lerp(startAngle, endAngle, player1SwingAmount);

        // Determine if we are swinging forward or backwards (We also want to trigger it when we are close to the start/end position)
        if (Mathf.Abs(currentAngle - startAngle) < SwingEndJumpDistance)
        {
            // Within 24 degrees of an end, the direction is held at the one that led there, so a
            // release around the turnaround launches toward that end. With the default 225 to 315
            // range, only the middle 42 degrees compares against the previous angle.
            swingingForward = false;
        }
        else if (Mathf.Abs(currentAngle - endAngle) < SwingEndJumpDistance)
        {
            swingingForward = true;
        }
        else
        {
            swingingForward = (currentAngle >= oldAngle);
        }

        // The vine is rotated 90 degrees more than the swing angle. OnDrawGizmos assumes the same
        // offset, so change both together.
        TransformExtensions.SetRotation(transform, currentAngle + 90);

        if (lockedPlayer != null)
        {
            // Move the player with the vine
            if (moveToPosTimer < moveToPosFullTime)
            {
                moveToPosTimer += Time.deltaTime;

                // Clamp so the last blend step lands exactly on the target.
                if (moveToPosTimer > moveToPosFullTime)
                {
                    moveToPosTimer = moveToPosFullTime;
                }

                float lerpVal = Mathf.InverseLerp(0, moveToPosFullTime, moveToPosTimer);
                lockedPlayer.Transform.position = Vector2.Lerp(moveStartPos, GetLockedPlayerTargetPos(), lerpVal);
            }
            else
            {
                // After the blend, the player is pinned to the target every physics step,
                // overriding its own movement.
                lockedPlayer.Transform.position = GetLockedPlayerTargetPos();
            }

            if (secondLockedPlayer != null)
            {
                if (secondMoveToPosTimer < secondMoveToPosFullTime)
                {
                    secondMoveToPosTimer += Time.deltaTime;

                    if (secondMoveToPosTimer > secondMoveToPosFullTime)
                    {
                        secondMoveToPosTimer = secondMoveToPosFullTime;
                    }

                    float lerpVal = Mathf.InverseLerp(0, secondMoveToPosFullTime, secondMoveToPosTimer);
                    secondLockedPlayer.Transform.position = Vector2.Lerp(secondStartPos,
                        GetSecondLockedPlayerTargetPos(),
                        lerpVal);
                }
                else
                {
                    secondLockedPlayer.Transform.position = GetSecondLockedPlayerTargetPos();
                }
            }
            if (this.vibrationEvent == null)
            {
                // Created silent, and the amplitude is set from the next step on. With both
                // players attached, the event is added without a player argument; otherwise it
                // goes to the locked player only.
                this.vibrationEvent = SwitchVibrationEvent.Create(0f, 0f, true, null, null);
                if (this.secondLockedPlayer != null)
                {
                    SwitchVibrationController.Instance.AddEvent(this.vibrationEvent);
                }
                else
                {
                    SwitchVibrationController.Instance.AddEvent(this.lockedPlayer, this.vibrationEvent);
                }
            }
            else
            {
                // sin(amount * pi) peaks at 0.6 mid-swing (amount 0.5) and falls to near zero at
                // either end.
                this.vibrationEvent.LowAmplitude = Mathf.Sin(player1SwingAmount * Mathf.PI) * VibrationAmount;
            }

        }
    }

    // Returns a value in between 0 and 1
    private float GetSwingAmount(float timeOffset)
    {
        // The cos phase times pi/2.1 stays within about ±1.496 rad, so the result runs from about
        // 0.0014 to 0.9986 and eases at the ends. One full back-and-forth takes 2π/speed seconds,
        // about 6.28 s at speed 1.
        return (Mathf.Sin((Mathf.PI / 2.1f) * Mathf.Cos((Time.time - pauseTimeOffset + timeOffset) * this.speed)) / 2) + 0.5f;
    }

    private Vector2 GetLockedPlayerTargetPos()
    {
        float val = Mathf.Lerp(startAngle, endAngle, GetSwingAmount(playerOffset)) * Mathf.Deg2Rad;

        var direction = new Vector2(Mathf.Cos(val), Mathf.Sin(val)).normalized;
        return mergeTarget.transform.position + (Vector3)direction * HangDistance;
    }

    /// <summary>
    /// The second player sits 3 units from the first, along the blend of the swing direction and
    /// the direction from the vine pivot to the first player.
    /// </summary>
    private Vector2 GetSecondLockedPlayerTargetPos()
    {
        float val = Mathf.Lerp(startAngle, endAngle, GetSwingAmount(playerOffset)) * Mathf.Deg2Rad;
        var direction = new Vector2(Mathf.Cos(val), Mathf.Sin(val)).normalized;

        var directionToSwingingOrigin = (lockedPlayer.Transform.position - transform.position).normalized;

        direction = (direction + (Vector2)directionToSwingingOrigin).normalized;

        return (Vector2)lockedPlayer.Transform.position + direction * SecondPlayerHangDistance;
    }

    private void ApplyPlayerBoost(bool secondPlayer = false, bool disableCollision = false)
    {
        // The offset is mirrored for backward swings, so both directions are tilted alike.
        float launchAngle = currentAngle + (swingingForward ? boostAngleOffset : -boostAngleOffset);

        // Set the player boost in the direction that the vine is swinging
        launchAngle *= Mathf.Deg2Rad;
        var boost = new Vector2(Mathf.Cos(launchAngle), Mathf.Sin(launchAngle));

        // Use the direction of the vine for the boost direction
        boost = new Vector2(-boost.y, boost.x).normalized;
        // (-y, x) is the tangent toward increasing angle. At 270 degrees (straight down), a
        // forward swing launches along +x, so with playerBoost 10 the velocity is (10, 0).
        if (!swingingForward)
            boost *= -1f;

        boost *= playerBoost;

        // Apply the boost to the locked player (or players, in the event that the currently locked player has a player merged on to them)
        if (secondPlayer)
        {
            ApplyBoostForce(this.secondLockedPlayer, boost);
        }
        else if (PlayerInfo.Instance.PlayersMerged)
        {
            // When merged, both players get the same velocity, whichever one held the vine.
            ApplyBoostForce(PlayerInfo.Instance.PlayerOneData, boost);
            ApplyBoostForce(PlayerInfo.Instance.PlayerTwoData, boost);
        }
        else
        {
            ApplyBoostForce(lockedPlayer, boost);
        }

        if (disableCollision)
        {
            PlayerInfo.Instance.TemporarilyDisablePlayerCollisions(0.2f);
        }
    }


    private void ApplyBoostForce(PlayerData player, Vector2 force)
    {
        player.PhysicsData.SetVelocity(force);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        float val = startAngle * Mathf.Deg2Rad;
        var direction = new Vector2(Mathf.Cos(val), Mathf.Sin(val));
        Gizmos.DrawLine(transform.position, (Vector2)transform.position + direction * 6);

        val = endAngle * Mathf.Deg2Rad;
        direction = new Vector2(Mathf.Cos(val), Mathf.Sin(val));
        Gizmos.DrawLine(transform.position, (Vector2)transform.position + direction * 6);

        if (lockedPlayer != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(GetLockedPlayerTargetPos(), 1);
        }

        if (secondLockedPlayer != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(GetSecondLockedPlayerTargetPos(), 1);
        }

        // Draw orb on swinging origin
        Gizmos.color = !swingingForward ? Color.red : Color.blue;
        Gizmos.DrawSphere(transform.position, 0.3f);

        // Calculate positions on the start and end
        var tempMergeTarget = GetComponentInChildren<MergeTarget>();
        // The transform is turned to each end to read the merge target's position there, then
        // restored. The +90 matches FixedUpdate.
        float oldRot = transform.eulerAngles.z;

        transform.SetRotation(endAngle + 90);
        var endPos = (Vector2)tempMergeTarget.transform.position - (Vector2)transform.position;
        var endOrigin = (Vector2)transform.position + endPos + endPos.normalized * HangDistance;

        transform.SetRotation(startAngle + 90);
        var startPos = (Vector2)tempMergeTarget.transform.position - (Vector2)transform.position;
        var startOrigin = (Vector2)transform.position + startPos + startPos.normalized * HangDistance;

        transform.SetRotation(oldRot);

        Gizmos.color = new Color(0.8f, 0.1f, 0.2f);
        Gizmos.DrawSphere(endOrigin, 0.3f);
        Gizmos.DrawSphere(startOrigin, 0.3f);

        DrawGizmoTrajectory(endOrigin, true);
        DrawGizmoTrajectory(startOrigin, false);
    }

    /// <summary>
    /// Preview only: 20 steps of 0.1 s (2 s of flight) under constant gravity, from launch angles
    /// near 10 and 170 degrees shifted by boostAngleOffset. It needs a MovementParameters object in
    /// the scene.
    /// </summary>
    private void DrawGizmoTrajectory(Vector2 startPoint, bool forward)
    {
        var timeDelta = MoveToTargetPosTotalTime;
        int numSteps = 20;
        float totalTime = 0;

        var pos = startPoint;

        var boostDir = playerBoost * (forward ? 1 : -1);

        float boostAngle = (forward ? boostAngleOffset + 10 : 170 - boostAngleOffset) * Mathf.Deg2Rad;
        Vector2 releaseVelocity = new Vector2(Mathf.Cos(boostAngle), Mathf.Sin(boostAngle)) * playerBoost;

        float gravForce = FindObjectOfType<MovementParameters>().standardMovement.GravityScale * Physics2D.gravity.y;
        for (int i = 0; i < numSteps; i++)
        {
            totalTime += timeDelta;
            var newPos = startPoint + releaseVelocity * totalTime + 0.5f * totalTime * totalTime * new Vector2(0, gravForce);

            Gizmos.DrawLine(pos, newPos);
            pos = newPos;
        }
    }
}
