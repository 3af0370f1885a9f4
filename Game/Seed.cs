/*
 * A collectible seed that is drawn toward its owning players, gets collected on blob contact and
 * then flies to its collection target. Initialise picks which players may collect it from its
 * layer and counts it in the static TotalConfetti. CollectSeed broadcasts events, scores it and
 * starts MoveToPosition, whose end hides the seed and broadcasts CollectionComplete. Reset stops
 * that and flies a collected seed back to its origin. In ordered level sections, only the seed
 * whose Index matches the section's current collection index is attracted or collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
[LinkedDocumentation("https://docs.example/seed")]
public class Seed : MonoBehaviour
{

    #region Fields

    /// <summary>
    /// Shared by all seeds: the fixed time of the latest collection, used to flag collections
    /// within 2 seconds of each other.
    /// </summary>
    static float timeOfLastSeedCollection;

    [SerializeField, Tooltip("The trail particles of this seed")]
    private GameObject trailParticles;

    [SerializeField, Tooltip("The time taken for the Seed to move over to the Seed Target")]
    private float UICollectionLength = 1;
    [Tooltip("The distance a player must be within in order to attract the Seed")]
    private float attractionRange = 3.1f;
    /// <summary>
    /// Distance under which PlayerWithinRange is broadcast; it is larger than attractionRange and
    /// is checked even after collection.
    /// </summary>
    private float playerWithinRangeEvent = 6f;
    [Tooltip("The strength of the attraction to a player when within range.")]
    private float attractionStrength = 0.4f;

    private Vector2 origin;

    /// <summary>
    /// The private flag guards against repeat collection and stops attraction, while Collected is
    /// the public copy; CollectSeed sets both and Reset clears both.
    /// </summary>
    private bool collected = false;
    public bool Collected { get; private set; }

    private PlayerData collectedPlayer;

    [SerializeField]
    private int index;

    [SerializeField]
    private Transform collectionTarget;

    /// <summary>
    /// Counts seeds initialised since the last scene destruction, not seeds collected.
    /// </summary>
    public static int TotalConfetti { get; private set; }

    /// <summary>
    /// Filled on the first SetColliderRenderersActive call and reused afterwards.
    /// </summary>
    private Renderer[] renderers;
    private BoxCollider2D boxCollider;
    /// <summary>
    /// Set in Start when the seed has its own path or sits under a MovingPlatforms parent. Such
    /// seeds are never eased back to startPos, and they hide their trail after collection.
    /// </summary>
    private bool onMovementPath = false;
    private CircularMovementPath circularMovementPath;
    private MovementPath movementPath;

    /// <summary>
    /// startPos is captured in Start and used for easing back, while resetPosVelocity carries
    /// SmoothDamp's state between calls.
    /// </summary>
    private Vector3 startPos;
    private Vector3 resetPosVelocity;

    private bool startEnabled = true;
    public bool StartEnabled { get { return startEnabled; } set { startEnabled = value; } }

    public readonly EventBroadcaster ConfettiCollected = new EventBroadcaster();
    public readonly EventBroadcaster PlayerOneCollectedSeed = new EventBroadcaster();
    public readonly EventBroadcaster PlayerTwoCollectedSeed = new EventBroadcaster();
    public readonly EventBroadcaster CollectionComplete = new EventBroadcaster();
    public readonly EventBroadcaster CollectionReset = new EventBroadcaster();
    public readonly EventBroadcaster PlayerWithinRange = new EventBroadcaster();
    public readonly EventBroadcaster CollectedSoonAfter = new EventBroadcaster();

    /// <summary>
    /// Transforms of the players allowed to attract and collect this seed, filled by Initialise.
    /// </summary>
    List<Transform> playerInstances = new List<Transform>();
    #endregion

    #region Properties

    /// <summary>
    /// Compared with the section's CurrentCollectionIndex in ordered sections, and passed to event
    /// arguments and the score.
    /// </summary>
    public int Index { get { return index; } set { index = value; } }
    public Transform CollectionTarget { get { return collectionTarget; } set { collectionTarget = value; } }

    #endregion

    #region Methods

    /// <summary>
    /// Runs on scene destruction, zeroing the count and unhooking itself so the next scene's first
    /// seed can register it again.
    /// </summary>
    private static void ResetTotalConfetti()
    {
        TotalConfetti = 0;
        LifetimeManager.Instance.OnSceneDestroy.RemoveListener(ResetTotalConfetti);
    }

    public void Initialise()
    {
        //The input tied to what layer the seed is in, sets the player that owns the seed
        if (gameObject.layer == LayerMask.NameToLayer("PlayerOnePlatform"))
        {
            playerInstances.Add(PlayerInfo.Instance.PlayerOneData.Transform);
        }
        else if (gameObject.layer == LayerMask.NameToLayer("PlayerTwoPlatform"))
        {
            playerInstances.Add(PlayerInfo.Instance.PlayerTwoData.Transform);
        }
        else if (gameObject.layer == LayerMask.NameToLayer("Neutral Platform"))
        {
            playerInstances.Add(PlayerInfo.Instance.PlayerOneData.Transform);
            playerInstances.Add(PlayerInfo.Instance.PlayerTwoData.Transform);
        }
        else
        {
            // Leaves playerInstances empty, so CollectSeed ignores this seed and it is never
            // attracted.
            Debug.LogError("Seed (" + gameObject + ") Layer incorrectly set to: " + LayerMask.LayerToName(gameObject.layer));
        }
        // origin, taken here, is where Reset flies a collected seed back to; startPos is taken
        // separately in Start.
        origin = transform.position;
        // The count is zero only for the first seed since the last reset, so the listener is added
        // once.
        if (TotalConfetti == 0)
        {
            LifetimeManager.Instance.OnSceneDestroy.AddListener(ResetTotalConfetti);
        }
        TotalConfetti++;
    }

    public void Start()
    {
        SetColliderRenderersActive(startEnabled);
        circularMovementPath = GetComponent<CircularMovementPath>();
        movementPath = GetComponent<MovementPath>();
        onMovementPath = circularMovementPath != null || movementPath != null || GetComponentInParent<MovingPlatforms>() != null;
        startPos = transform.position;
    }

    private void OnBlobTriggerEnter(BlobTriggerCollision collision)
    {
        //in an ordered level, checks if this is th enext seed to be collected
        if (LevelSection.CurrentLevelSection.IsOrdered)
        {
            if (LevelSection.CurrentLevelSection.CurrentCollectionIndex == Index)
            {
                CollectSeed(collision.PlayerData);
            }
        }
        else
        {
            CollectSeed(collision.PlayerData);
        }
    }

    /// <summary>
    /// Contact by collision follows the same ordering rule as contact by trigger.
    /// </summary>
    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        //in an ordered level, checks if this is th enext seed to be collected
        if (LevelSection.CurrentLevelSection.IsOrdered)
        {
            if (LevelSection.CurrentLevelSection.CurrentCollectionIndex == Index)
            {
                CollectSeed(collision.PlayerData);
            }
        }
        else
        {
            CollectSeed(collision.PlayerData);
        }
    }

    private void CollectSeed(PlayerData playerData)
    {
        // Seeds that are already collected, or that have no owning players, ignore the contact.
        if(!collected && playerInstances != null && playerInstances.Count > 0)
        {
            // Both times start at 0, so a collection within the first 2 seconds of play also
            // counts as soon after.
            if(Time.fixedTime - timeOfLastSeedCollection <= 2)
            {
                CollectedSoonAfter.Broadcast();
            }

            Collected = true;
            ConfettiCollected.Broadcast(new ConfettiCollectedEventArguments(playerData, index));
            // A neutral seed can go to either player, and only the matching broadcast fires.
            if(playerData == PlayerInfo.Instance.PlayerOneData)
            {
                PlayerOneCollectedSeed.Broadcast();
            }
            if(playerData == PlayerInfo.Instance.PlayerTwoData)
            {
                PlayerTwoCollectedSeed.Broadcast();
            }
            timeOfLastSeedCollection = Time.fixedTime;
            if(circularMovementPath != null)
            {
                circularMovementPath.enabled = false;
            }
            if (movementPath != null)
            {
                movementPath.enabled = false;
            }
            collected = true;
            collectedPlayer = playerData;
            // The index is recorded against the collecting player's score.
            collectedPlayer.GameplayData.Score.AddCollectedConfetti(index);
            SwitchVibrationController.Instance.AddEvent(collectedPlayer, SwitchVibrationEventPresets.DoubleTapHighFreq);

            // Without a target the seed still counts as collected but stays visible where it is,
            // and CollectionComplete is never broadcast.
            if (collectionTarget != null)
            {
                StartCoroutine(MoveToPosition(collectionTarget.position, true));
            }
            else
            {
                Debug.LogError("No Collection Target set for seed");
            }
        }
    }

    void FixedUpdate()
    {
        if (!collected && playerInstances!= null && LevelSection.CurrentLevelSection != null)
        {
            if(LevelSection.CurrentLevelSection.IsOrdered)
            {
                if (LevelSection.CurrentLevelSection.CurrentCollectionIndex == Index)
                {
                    //in an ordered level, checks if this is th enext seed to be collected
                    MoveTowardsPlayer();
                }
            }
            else
            {
                MoveTowardsPlayer();
            }
        }

        // Broadcasts once per fixed step for each owning player within range, even after
        // collection.
        for(int i = 0; i < playerInstances.Count; i++)
        {
            Transform p = playerInstances[i];
            if(Vector3.Distance(transform.position, p.position) < playerWithinRangeEvent)
            {
                PlayerWithinRange.Broadcast();
            }
        }


    }

    /// <summary>
    /// Each owning player within range pulls the seed 0.4 units per fixed step. A seed with no path
    /// that is out of a player's range eases back toward startPos on every third frame and stops
    /// within 0.1 units. The loop runs once per player, so on a neutral seed one player's pull and
    /// the other's ease back can happen in the same step.
    /// </summary>
    private void MoveTowardsPlayer()
    {
        for(int i = 0; i < playerInstances.Count; i++)
        {
            Transform p = playerInstances[i];
            if (Vector2.Distance(transform.position, p.position) < attractionRange)
            {
                transform.position = Vector3.MoveTowards(transform.position, p.position, attractionStrength);
            }
            else if (!onMovementPath && Time.frameCount % 3 == 0)
            {
                if (Vector2.Distance(transform.position, startPos) > 0.1f)
                {
                    // Smooth time 0.1 and a top speed of 99, using resetPosVelocity carried over
                    // between calls.
                    transform.position = Vector3.SmoothDamp(transform.position, startPos, ref resetPosVelocity, 0.1f, 99, Time.deltaTime);
                }
            }
        }

    }

    /// <summary>
    /// t grows by deltaTime / UICollectionLength and the position uses t*t, so the seed starts
    /// slowly and speeds up. With a length of 1, half the time covers a quarter of the way. Lerp
    /// clamps the value, so the last step lands on the target, and assigning the Vector2 sets z to
    /// 0.
    /// </summary>
    IEnumerator MoveToPosition(Vector2 target, bool triggerCollection)
    {
        float t = 0f;
        Vector3 start = transform.position;
        while (t < 1)
        {
            // Time spent paused does not advance the flight.
            while (PauseControl.Instance.IsPaused)
            {
                yield return null;
            }
            t += Time.deltaTime / UICollectionLength;
            transform.position = Vector2.Lerp(start, target, t*t);
            yield return new WaitForFixedUpdate();
        }
        // The flight to the collection target ends by hiding the seed before listeners hear of the
        // completion.
        if (triggerCollection)
        {
            SetColliderRenderersActive(false);
            CollectionComplete.Broadcast(new ConfettiCollectedEventArguments(collectedPlayer, index));
            if(onMovementPath)
            {
                trailParticles.SetActive(false);
            }
        }

        // The flight back from Reset ends by restoring the seed's starting visibility.
        if(!triggerCollection)
        {
            SetColliderRenderersActive(startEnabled);
        }
    }

    public void Reset()
    {
        if (trailParticles != null)
        {
            // Comes before the CollectionReset broadcast so listeners that react to it can hide
            // the particles again.
            trailParticles.SetActive(true); // before below, so setting collected to false in CollectionReset doesnt revert the particles visiblity
        }

        StopAllCoroutines();
        SetColliderRenderersActive(startEnabled);

        // A collected seed is made visible for its flight back to origin, and MoveToPosition
        // applies startEnabled again when it arrives.
        if(collected)
        {
            SetColliderRenderersActive(true);
            StartCoroutine(MoveToPosition(origin, false));
        }

        // Both flags are cleared before the broadcast so listeners see the seed as uncollected.
        collected = false;
        Collected = false;
        CollectionReset.Broadcast(new ConfettiCollectedEventArguments(null, index));
    }

    public void SetColliderRenderersActive(bool enabled)
    {
        //retrieve all colliders and maintain list if null
        if (renderers == null)
        {
            // Caches renderers that were enabled on the first call, or are skinned mesh renderers,
            // and skips particle renderers. Renderers that were off from the start therefore stay
            // off, and particles are left alone.
            renderers = GetComponentsInChildren<Renderer>()
                        .Where(r => (r.enabled || r is SkinnedMeshRenderer) && !(r is ParticleSystemRenderer))
                        .ToArray();
            boxCollider = GetComponent<BoxCollider2D>();
        }

        //set the state of the colliders
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = enabled;
        }

        // Expects a BoxCollider2D on this object.
        boxCollider.enabled = enabled;
    }

    #endregion
}
