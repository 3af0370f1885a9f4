/*
 * Makes a platform break a set time after a player lands on it, then restore itself at its start
 * position once players have moved away. The required AreaTriggerComponent reports landings and
 * exits. The enter handler calls BreakPlatform, which waits for the game to be unpaused and then
 * schedules the break with a pausable delay. The break chains into ResetPlatform, which keeps
 * retrying until both players are far enough away. Listeners follow the cycle through three
 * broadcasters, and either RespawnImmediatly or the parent's culling component can cut the cycle
 * short.
 */
using UnityEngine;

[RequireComponent(typeof(AreaTriggerComponent))]
public class BreakablePlatform : MonoBehaviour
{
    /// <summary>
    /// Also sets when PlatformStartBreaking fires. Above 3 seconds it is broadcast 3 seconds before
    /// the break, so 5 gives the warning after 2 seconds. At 3 or less it fires as soon as the
    /// break starts.
    /// </summary>
    [SerializeField]
    [Tooltip("The amount of time after a player lands on the platform before it breaks")]
    private float breakTime = 1f;

    [SerializeField]
    [Tooltip("The amount of time it takes a breakable platform to reset after it was destroyed")]
    private float resetTime = 5f;

    /// <summary>
    /// Holds whichever reset step is pending: first the wait-for-unpause handle, then the pausable
    /// delay that replaces it inside the callback.
    /// </summary>
    private Coroutine RespawnCoroutine;
    private Coroutine BreakCoroutine;
    /// <summary>
    /// The pausable delay that ends in the broken state; it is started from inside BreakCoroutine's
    /// callback and cleared when it fires.
    /// </summary>
    private Coroutine BreakCoroutineInner;

    /// <summary>
    /// Both players must be strictly farther than this, measured from the platform's position at
    /// the moment the reset is attempted.
    /// </summary>
    [SerializeField]
    [Tooltip("The required distance from the platform to the player for a respawn to be allowed (so platform doesn't respawn on top of players")]
    private float respawnRequiredPlayerDistance = 5f;

    [SerializeField]
    [Tooltip("Whether it requires both players standing on the platform simultanously for it to break or just one")]
    private bool requireBothPlayers;

    /// <summary>
    /// Compared against the player's transform y, not the bottom of its collider; OnDrawGizmos
    /// draws this height as a blue line.
    /// </summary>
    [SerializeField]
    [Tooltip("Extra y offset the player must be above the breakable platform for a break to be triggered")]
    private float breakPlayerHeightOffset = 0;

    /// <summary>
    /// Counts players on top only when requireBothPlayers is set, while the exit handler decrements
    /// on every exit and clamps at zero.
    /// </summary>
    private int occupyingBlobs;
    /// <summary>
    /// Set once the break has actually begun after any pause ends, and it blocks further landings
    /// until a reset clears it.
    /// </summary>
    private bool breakTriggered;
    public bool CurrentlyBroken { get; private set; }

    private Rigidbody2D body;

    public readonly EventBroadcaster PlatformStartBreaking = new EventBroadcaster();
    public readonly EventBroadcaster PlatformBroken = new EventBroadcaster();
    public readonly EventBroadcaster PlatformReset = new EventBroadcaster();
    private Vector2 startPos;

    private Animator animator;

    /// <summary>
    /// Cancels every pending break or reset step and returns the platform to the unbroken state at
    /// once. Each handle is stopped on this component, on LifetimeManager and through the global
    /// coroutine helper, because the handles come from the helper and from LifetimeManager. Unlike
    /// ResetPlatform, it neither moves the platform back to startPos nor checks player distance.
    /// </summary>
    public void RespawnImmediatly()
    {
        if (BreakCoroutine != null)
        {
            StopCoroutine(BreakCoroutine);
            LifetimeManager.Instance.StopCoroutine(BreakCoroutine);
            DaltaFen.Helper.CoroutineUtilities.StopGlobalCoroutien(BreakCoroutine);
            BreakCoroutine = null;
        }

        if(BreakCoroutineInner != null)
        {
            StopCoroutine(BreakCoroutineInner); LifetimeManager.Instance.StopCoroutine(BreakCoroutineInner);
            DaltaFen.Helper.CoroutineUtilities.StopGlobalCoroutien(BreakCoroutineInner);
            BreakCoroutineInner = null;
        }

        if (RespawnCoroutine != null)
        {
            StopCoroutine(RespawnCoroutine); LifetimeManager.Instance.StopCoroutine(RespawnCoroutine);
            DaltaFen.Helper.CoroutineUtilities.StopGlobalCoroutien(RespawnCoroutine);
            RespawnCoroutine = null;
        }

        occupyingBlobs = 0;
        breakTriggered = false;
        // Listeners get the reset before CurrentlyBroken goes false, so during the broadcast they
        // still read the platform as broken.
        PlatformReset.Broadcast(null);
        CurrentlyBroken = false;
    }

    private PauseControl pauseControl;

    /// <summary>
    /// Wires the trigger and culling callbacks. startPos is captured here, so a reset returns the
    /// platform to wherever it stood when Start ran.
    /// </summary>
    private void Start()
    {
        // On this one runtime platform, every Collider2D on a direct child is removed; colliders
        // on this object and on deeper descendants stay.
        if (Application.platform == RuntimePlatform.Switch)
        {
            for(int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).GetComponent<Collider2D>();
                if (child != null)
                {
                    GameObject.Destroy(child);
                }
            }
        }

        pauseControl = PauseControl.Instance;

        animator = GetComponent<Animator>();
        startPos = transform.position;
        CurrentlyBroken = false;
        var areaTrigger = GetComponent<AreaTriggerComponent>();
        areaTrigger.CollisionEnteredEvent.AddListener((data) =>
        {
            var eventArgs = (CollisionHandler.CollisionEventArguments)data;
            if (!breakTriggered)
            {
                // Only landings from above count: the player must be higher than the platform's
                // pivot plus breakPlayerHeightOffset. With requireBothPlayers the break starts
                // when the count reaches exactly 2, so a third enter adds nothing.
                if (eventArgs.BlobCollision.PlayerData.Transform.position.y > transform.position.y + breakPlayerHeightOffset)
                {
                    if (requireBothPlayers)
                    {
                        occupyingBlobs++;
                        if (occupyingBlobs == 2)
                        {
                            BreakPlatform();
                        }
                    }
                    else
                    {
                        BreakPlatform();
                    }
                }
            }
        });

        // Decrements on every exit, including players that were never counted because they were
        // below the height line; the clamp keeps the count from going negative.
        areaTrigger.CollisionExitEvent.AddListener(() =>
        {
            occupyingBlobs--;
            if (occupyingBlobs < 0)
            {
                occupyingBlobs = 0;
            }
        });

        // Assumes a parent transform. When the parent's culling component re-enables the object,
        // pending break and reset steps are dropped and a reset with a 0.1-second delay is queued.
        var culling = transform.parent.GetComponent<CullGameobjectDistance>();

        if (culling != null)
        {
            culling.ObjectEnabled += () =>
             {
                 if (BreakCoroutine != null)
                 {
                     StopCoroutine(BreakCoroutine);
                     BreakCoroutine = null;
                 }
                 if (RespawnCoroutine != null)
                 {
                     StopCoroutine(RespawnCoroutine);
                     RespawnCoroutine = null;
                 }

                 animator.Play("idle");
                 ResetPlatform(0.1f);
             };
        }
    }

    /// <summary>
    /// Freezes animations while the game is paused by setting the animator speed to zero.
    /// </summary>
    private void Update()
    {
        animator.speed = pauseControl.IsPaused ? 0 : 1;
    }

    /// <summary>
    /// Waits until the game is unpaused, then marks the break as triggered, schedules the warning
    /// broadcast, and schedules the break itself breakTime seconds later with a pausable delay.
    /// After the break, ResetPlatform starts the resetTime countdown. BreakCoroutine is cleared
    /// once its condition has been met, so from then on only BreakCoroutineInner stands for the
    /// pending break.
    /// </summary>
    private void BreakPlatform()
    {
        BreakCoroutine = DaltaFen.Helper.CoroutineUtilities.ConditionCallback(() => !PauseControl.Instance.IsPaused, () =>
        {
            breakTriggered = true;

            if (PlatformStartBreaking != null)
            {
                if (breakTime > 3f)
                {
                    LifetimeManager.Instance.PausableDelayedCallback(breakTime - 3f, () =>
                    {
                        PlatformStartBreaking.Broadcast(null);
                    });
                }
                else
                {
                    PlatformStartBreaking.Broadcast(null);
                }
            }

            BreakCoroutineInner = LifetimeManager.Instance.PausableDelayedCallback(breakTime, () =>
             {
                 PlatformBroken.Broadcast(null);
                 CurrentlyBroken = true;
                 ResetPlatform(resetTime);

                 BreakCoroutineInner = null;

                 if (body != null)
                 {
                     body.velocity = Vector2.zero;
                     body.angularVelocity = 0;
                 }
             });
            BreakCoroutine = null;
        });
    }

    /// <summary>
    /// Restores the platform after the given delay of unpaused time, but only if both players are
    /// beyond respawnRequiredPlayerDistance. Otherwise it reschedules itself with a 0.1-second
    /// delay and keeps checking until they have moved away. The parameter hides the resetTime
    /// field, which lets the culling and retry paths pass their own short delay.
    /// </summary>
    private void ResetPlatform(float resetTime)
    {
        RespawnCoroutine = DaltaFen.Helper.CoroutineUtilities.ConditionCallback(() => !PauseControl.Instance.IsPaused, () =>
        {
            RespawnCoroutine = LifetimeManager.Instance.PausableDelayedCallback(resetTime, () =>
             {
                 // If the current clip on animator layer 0 is named idle (case-insensitive), the
                 // reset is abandoned without clearing state or rescheduling. The indexing expects
                 // layer 0 to have at least one clip playing.
                 if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.ToLower() == "idle") return;

                 // Example: with the default distance of 5, a player 4.9 units away keeps the
                 // platform broken and causes another check 0.1 seconds later.
                 if (Vector2.Distance(transform.position, PlayerInfo.Instance.PlayerOneData.Transform.position) > respawnRequiredPlayerDistance &&
                 Vector2.Distance(transform.position, PlayerInfo.Instance.PlayerTwoData.Transform.position) > respawnRequiredPlayerDistance)
                 {
                     occupyingBlobs = 0;
                     breakTriggered = false;

                     // Rotation is zeroed as well, undoing any tilt the broken platform picked up.
                     transform.position = startPos;
                     transform.eulerAngles = Vector3.zero;

                     if (body != null)
                     {
                         body.velocity = Vector2.zero;
                         body.angularVelocity = 0;
                     }
                     Debug.Log("#### Reset broadcast");
                     PlatformReset.Broadcast(null);
                     CurrentlyBroken = false;

                     RespawnCoroutine = null;
                 }
                 else
                 {
                     ResetPlatform(0.1f);
                 }
             });
        });
    }

    /// <summary>
    /// Draws the line a player must be above to trigger a break, spanning the collider's width. It
    /// needs a Collider2D on this object, even in the editor.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        var collider = GetComponent<Collider2D>();

        var right = (Vector2)transform.position + new Vector2(collider.bounds.extents.x, breakPlayerHeightOffset);
        var left = (Vector2)transform.position + new Vector2(-collider.bounds.extents.x, breakPlayerHeightOffset);
        Gizmos.DrawLine(right, left);
    }
}
