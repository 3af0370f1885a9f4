/*
 * Animates one player's merge arm, a trigger object whose tip slides from the player toward a
 * MergeTarget. The arm connects when it touches that target; otherwise it retracts and destroys
 * itself. The creator sets Player, Target and CanUpdateTarget before Start, which builds the
 * collider, kinematic body and a separate sprite object and then starts the extension coroutine.
 * Each Update places the tip from currentExtension and the target's last position, and checks for
 * the other player's arm nearby. The extension and retraction coroutines share currentExtension,
 * and a non-immediate retract requested mid-extension waits until full extension.
 */
using UnityEngine;
using DaltaFen.Extensions;
using System.Collections;

public class MergeArm : MonoBehaviour
{
    /// <summary>
    /// Full extension and full contraction broadcast null; ArmConnected carries the MergeTarget
    /// that was reached.
    /// </summary>
    public readonly EventBroadcaster ArmFullyExtended = new EventBroadcaster();
    public readonly EventBroadcaster ArmFullyContracted = new EventBroadcaster();
    public readonly EventBroadcaster ArmConnected = new EventBroadcaster();

    public PlayerData Player { get; set; }
    public MergeTarget Target { get; set; }
    public bool CanUpdateTarget { get; set; }

    // Private fields.
    private Vector2 targetLastPos;
    /// <summary>
    /// Needed to react to the other player's death and to detect their arm for duel swinging.
    /// </summary>
    private PlayerData otherPlayer;
    private MergeParamters mergeParameters;

    /// <summary>
    /// Fraction of the arm length reached, from 0 at the player to 1 at full length.
    /// </summary>
    private float currentExtension;
    private Coroutine extendRoutine;
    /// <summary>
    /// Set once retraction begins, so later non-immediate calls don't restart it.
    /// </summary>
    private bool retracting;

    private SpriteRenderer armSprite;
    /// <summary>
    /// Records a retract request made during extension; ExtendArmRoutine acts on it after reaching
    /// full length.
    /// </summary>
    private bool retractAfterExtend;

    private void Start()
    {
        mergeParameters = Player.MovementData.MovementParameters.merge;
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(Player);

        // Clearing Target makes the next Update call RetractArm(true), which destroys the arm at
        // once.
        otherPlayer.GameplayData.PlayerKilled.AddListener(() =>
        {
            Target = null;
            RetractArm();
        });

        CreateArmGameobject();
        ExtendArm();
    }

    public void RetractArm(bool immediate = false)
    {
        if (retracting == false || immediate)
        {
            // A first non-immediate request during extension is only recorded. A second one, or
            // the delayed call queued after full extension, goes on to retract.
            if (extendRoutine != null && !immediate && !retractAfterExtend)
            {
                retractAfterExtend = true;
            }
            else
            {
                retracting = true;

                // Unity's overloaded comparison makes a destroyed component equal null, so this
                // skips starting coroutines on an arm that is already gone.
                if (this != null)
                {
                    if (extendRoutine != null)
                        StopCoroutine(extendRoutine);

                    StartCoroutine(RetractArmRoutine(immediate));
                }
            }
        }
    }

    private void Update()
    {
        if (Target == null)
        {
            // Immediate retraction runs RetractArmRoutine up to its Destroy in the same call, with
            // no animation.
            RetractArm(true);
            return;
        }

        if (CanUpdateTarget)
        {
            UpdateTarget();
        }

        // Reposition the arm.
        transform.position = GetArmPosition(currentExtension);
        RepositionArmSprite();

        // Detect if duel swinging against the other player.
        if (otherPlayer.MovementData.MergeController.ActiveMergeArm)
        {
            var otherMergeArm = otherPlayer.MovementData.MergeController.MergeArm;

            // Two arms whose tips come within 0.7 units count as hitting the other player. This
            // connects only when this arm's Target is that player.
            if (otherMergeArm != null && Vector2.Distance(otherMergeArm.transform.position, transform.position) < 0.7f)
            {
                OnArmCollision(new CollisionCallbacks.CollisionEventArguments(otherPlayer.GameObject));
            }
        }
    }

    private void UpdateTarget()
    {
        // Choose closer option.
        MergeTarget closest = Player.MovementData.MergeController.GetClosestValidMergeTarget();

        // Switches only to a different target strictly closer to the tip than the current one.
        // Target is non-null here because Update returned early otherwise.
        if (closest != null && closest != Target
            && Vector2.Distance(closest.transform.position, transform.position)
                < Vector2.Distance(Target.transform.position, transform.position))
        {
            Target = closest;
            targetLastPos = Target.transform.position;
        }
    }

    private void ExtendArm()
    {
        extendRoutine = StartCoroutine(ExtendArmRoutine());
    }

    private void OnDestroy()
    {
        if (extendRoutine != null)
            StopCoroutine(extendRoutine);
    }

    private void OnArmCollision(object data)
    {
        var collisionData = (CollisionCallbacks.CollisionEventArguments)data;

        // Trigger enter and stay both land here. Only contact with the target's own object
        // connects; any other collider is ignored.
        if (this != null && collisionData != null
            && Target != null && collisionData.Collider == Target.gameObject)
        {
            // Broadcast before Destroy so listeners can clear their reference to this arm first.
            ArmConnected.Broadcast(Target);

            Destroy(armSprite.gameObject);
            Destroy(gameObject);
        }
    }

    private void CreateArmGameobject()
    {
        transform.position = Player.Transform.position;
        var collider = gameObject.AddComponent<CircleCollider2D>();
        collider.radius = 1.0f;
        collider.isTrigger = true;
        // Unity 2D trigger callbacks need a Rigidbody2D on one of the colliders. Kinematic keeps
        // the arm moved only by Update.
        var rigidBody = gameObject.AddComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        var callbacks = gameObject.AddComponent<CollisionCallbacks>();
        callbacks.OnTriggerEnter.AddListener(OnArmCollision);
        callbacks.OnTriggerStay.AddListener(OnArmCollision);

        // The arm itself is registered as a player merge target owned by this player.
        var mergeTarget = gameObject.AddComponent<MergeTarget>();
        mergeTarget.IsPlayer = true;
        mergeTarget.Owner = Player;

        // The sprite is not parented to the arm, so every teardown path destroys it explicitly.
        var rendererObject = new GameObject(Player.GameObject.name + " - merge arm sprite");
        armSprite = rendererObject.AddComponent<SpriteRenderer>();
        armSprite.sprite = Player.GraphicsData.CharacterData.MergeArmSprite;
        armSprite.sortingLayerName = "Character";
        rendererObject.transform.SetYScale(1.5f);
    }

    private IEnumerator ExtendArmRoutine()
    {
        var time = 0.0f;

        while (time < mergeParameters.MergeArmExtendTime)
        {
            // Linear progress over MergeArmExtendTime, e.g. 0.1 s into 0.4 s gives 0.25. A zero
            // extend time skips the loop and snaps to 1.
            currentExtension = Mathf.InverseLerp(0.0f, mergeParameters.MergeArmExtendTime, time);
            time += Time.deltaTime;
            yield return null;
        }

        currentExtension = 1.0f;
        transform.position = GetArmPosition(1.0f);
        extendRoutine = null;
        ArmFullyExtended.Broadcast(null);

        if (retractAfterExtend)
        {
            // The deferred retraction fires one second after full extension. Its handle is stored
            // in extendRoutine so RetractArm sees it.
            extendRoutine = LifetimeManager.Instance.DelayedCallback(1.0f, () =>
            {
                RetractArm();
            });
        }
    }

    private IEnumerator RetractArmRoutine(bool immediate = false)
    {
        // A hack to prevent the annoying flicker caused by the portals:
        // destroy the arm immediately if retracting into the portal.
        if (!immediate)
        {
            var time = 0.0f;
            var startExtension = currentExtension;
            // Retraction time scales with how far the arm got: extension 0.6 and extend time 0.5 s
            // give 0.3 s to shrink from 0.6 to 0.
            var retractTime = mergeParameters.MergeArmExtendTime * startExtension;

            while (time < retractTime)
            {
                currentExtension = Mathf.Lerp(startExtension, 0.0f, Mathf.InverseLerp(0.0f, retractTime, time));
                time += Time.deltaTime;
                yield return null;
            }

            transform.position = GetArmPosition(0.0f);
        }

        ArmFullyContracted.Broadcast(null);
        if (armSprite != null) {
            Destroy(armSprite.gameObject);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// The tip lies on a fixed-length line toward the target, not at the target. Player (0,0),
    /// target (10,0), length 4 and extension 0.5 give (2,0). With Target null, the cached last
    /// position keeps the aim.
    /// </summary>
    private Vector2 GetArmPosition(float extendAmount)
    {
        if (Target != null)
        {
            targetLastPos = Target.transform.position;
        }

        Vector2 armEnd = ((targetLastPos - (Vector2)Player.Transform.position).normalized * mergeParameters.MergeArmLength) + (Vector2)Player.Transform.position;

        return Vector2.Lerp(Player.Transform.position, armEnd, extendAmount);
    }

    /// <summary>
    /// Centres the sprite between player and tip and rotates it toward the target's last position.
    /// X scale is half the current length, so a tip 4 units out gives scale 2.
    /// </summary>
    private void RepositionArmSprite()
    {
        armSprite.transform.position = (Player.Transform.position + transform.position) / 2.0f;
        armSprite.transform.SetRotation(Mathf.Atan2((targetLastPos.y - Player.Transform.position.y), (targetLastPos.x - Player.Transform.position.x)) * Mathf.Rad2Deg);

        armSprite.transform.SetXScale(Vector2.Distance(Player.Transform.position, transform.position) / 2.0f);
    }
}
