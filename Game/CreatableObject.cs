using System;
using System.Collections.Generic;
using UnityEngine;
using DaltaFen.Helper;

/// <summary>
/// A class which represents an object that chops putty can be dissolved into to create
/// </summary>
public class CreatableObject : SeedTarget
{
    // The creation indicator prefab
    private GameObject prefab;

    /// <summary>
    /// The seeds that must be collected to create this object
    /// </summary>
    [SerializeField]
    private List<Seed> seeds;

    /// <summary>
    /// This achievement is counted through TrackAddedObjectCount only when the object finally
    /// activates.
    /// </summary>
    [SerializeField]
    [Tooltip("Which achievement should this object count towards when created")]
    private PlayerAchievementTracker.CreatedObjectAchievementTrack createdAchievementCount;

    /// <summary>
    /// When true and a solid collider is found, activation waits until neither player's position
    /// lies inside the initial bounds.
    /// </summary>
    [SerializeField]
    private bool waitPlayerOutsideBounds = true;

    // Bounds which the player must not be inside of to create the level artefact
    private Bounds? initialBounds;

    // The indicator to show above this creatable thing
    private PuttyCreationIndicator indicator;

    // The indicator gameObject (Should be child of this object)
    private GameObject indicatorObject;

    // The number of seeds collected that have been applied to this object
    private int seedsCollected = 0;

    // Whether the object should start enabled at level load (used mostly for ground pieces to prevent them occlucding score UI)
    private bool startEnabled = false;

    // Event system
    public readonly EventBroadcaster ObjectCreated = new EventBroadcaster();
    /// <summary>
    /// This fires on every completed seed except the last one. The last completion leads to
    /// ObjectCreated instead.
    /// </summary>
    public readonly EventBroadcaster ObjectPartCreated = new EventBroadcaster();
    /// <summary>
    /// This is broadcast from Reset.
    /// </summary>
    public readonly EventBroadcaster ResetCreation = new EventBroadcaster();

    /// <summary>
    /// Gets the prefab to create new instances of this class with
    /// </summary>
    public GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                // The prefab is loaded from Resources on first access only, then the cached
                // reference is returned.
                prefab = (GameObject)Resources.Load("Prefabs/PuttySeedCreationIndicator", typeof(GameObject));
            }

            return prefab;
        }
    }

    /// <summary>
    /// Gets the set of seeds attached to this object
    /// </summary>
    public List<Seed> Seeds
    {
        get { return seeds; }
    }

    /// <summary>
    /// Gets the achievement level to count this creation towards on creation of this object part
    /// </summary>
    public PlayerAchievementTracker.CreatedObjectAchievementTrack CreatedAchievementCount
    {
        get { return createdAchievementCount; }
    }

    /// <summary>
    /// Gets the indicator for this creatable object
    /// </summary>
    public GameObject IndicatorObject
    {
        get { return indicatorObject; }
    }

    /// <summary>
    /// This only decides whether the indicator is shown in Initialise and in Reset.
    /// </summary>
    public bool StartEnabled
    {
        get
        {
            return startEnabled;
        }

        set
        {
            startEnabled = value;
        }
    }

    /// <summary>
    /// Set up this object with required seed initialisation
    /// </summary>
    public override void Initialise()
    {
        // Determine our initial bounds based on collider positions
        if (transform.parent != null)
        {
            // Initial bounds are only worked out for objects that have a parent.
            if (waitPlayerOutsideBounds)
            {
                // Determine if there is a non-trigger collider reside on us or our parent. Whichever comes first.
                var collider = GetComponent<Collider2D>();
                // The object's own collider is preferred; the parent's is used only when this
                // object has none.
                if (collider == null)
                {
                    collider = transform.parent.GetComponent<Collider2D>();
                }

                // Trigger colliders are skipped. initialBounds then stays null and PlayerInBounds
                // always returns false.
                if (collider != null && !collider.isTrigger)
                {
                    // Temporarily enable it
                    bool lastEnabled = collider.enabled;
                    // The collider is enabled briefly because a disabled collider reports empty
                    // bounds. Its previous enabled state is restored right after.
                    collider.enabled = true;

                    // Get its bounds
                    var bounds = collider.bounds;

                    // Make it infinitely deep
                    var extentsV3 = bounds.size;
                    // The depth is pushed to float.MaxValue so Contains ignores the players' z
                    // position.
                    extentsV3.z = float.MaxValue;
                    bounds.size = extentsV3;

                    // Remember it for player in bounds test
                    initialBounds = bounds;

                    // Revert
                    collider.enabled = lastEnabled;
                }
            }
        }

        // Initialise seeds
        if (seeds == null)
        {
            // A null list is replaced so the loop below and the Count comparison do not throw.
            seeds = new List<Seed>();
        }

        // Disable our rendering if seeds are present
        var seedRender = GetComponent<Seed>();
        if (seedRender != null)
        {
            // The object stays hidden until activation, and ActivateObject turns the same
            // renderers back on.
            seedRender.SetColliderRenderersActive(false);
        }
        else
        {
            // Attempt to get the skinned mesh renderer instead
            var mesh = GetComponent<SkinnedMeshRenderer>();
            if (mesh != null)
            {
                mesh.enabled = false;
            }
        }

        // Listen to events from each seed
        int i = 0;
        foreach (Seed seed in seeds)
        {
            if (seed != null)
            {
                // ConfettiCollected only updates the indicator. CollectionComplete drives the seed
                // count that triggers creation.
                seed.ConfettiCollected.AddListener(SeedCollected);
                seed.CollectionComplete.AddListener(SeedCollectionComplete);

                seed.CollectionTarget = this.transform;
                i++;
            }
        }

        // Set our object to kinematic if it has a rigid body component (Just because...)
        var rigidParent = GetComponentInParent<Rigidbody2D>();
        if (rigidParent != null)
        {
            // The body stays frozen until ActivateObject. GetComponentInParent checks this object
            // first, so this may be the same body as the one found below.
            rigidParent.isKinematic = true;
        }

        // Likewise for one attached to this object
        var rigid = GetComponent<Rigidbody2D>();
        if (rigid != null)
        {
            rigid.isKinematic = true;
        }

        // Turn the marker on or off at the start
        if (IndicatorObject != null)
        {
            // The indicator's initial visibility follows StartEnabled.
            IndicatorObject.SetActive(startEnabled);
        }
    }

    /// <summary>
    /// Callback triggered when a seed is collected
    /// </summary>
    private void SeedCollected()
    {
        if (indicator != null)
        {
            indicator.SeedWasCollected();
        }
    }

    /// <summary>
    /// Callback triggered when the seed collected was the last seed required to create this object
    /// </summary>
    private void SeedCollectionComplete()
    {
        seedsCollected++;
        // With 3 seeds, the first two completions broadcast ObjectPartCreated and the third
        // activates the object. Seeds added with AddSeed raise this target.
        if (seedsCollected == seeds.Count)
        {
            // Should we wait while a player is within our initial collider?
            if (waitPlayerOutsideBounds && PlayerInBounds())
            {
                // Wait for player to leave bounds
                CoroutineUtilities.ConditionCallback(() => { return !PlayerInBounds(); }, ActivateObject);
            }
            else
            {
                // When waiting is off or no player is inside, activation happens immediately.
                ActivateObject();
            }
        }
        else
        {
            ObjectPartCreated.Broadcast();
        }

        if (indicator != null)
        {
            // The indicator is told about every completion, even while activation is held back for
            // a player to leave.
            indicator.SeedCompletedCollection();
        }
    }

    /// <summary>
    /// Enables the Seed Counter which tells the user the number of seeds required for this object
    /// </summary>
    public void EnableIndicator()
    {
        if (IndicatorObject != null)
        {
            // The object, its sprite and its orbs are all re-enabled because earlier states may
            // have hidden them.
            IndicatorObject.SetActive(true);

            // Set the visiblity of the min seed indicator, as it may have been disabled last time it was enabled
            IndicatorObject.GetComponent<SpriteRenderer>().enabled = true;

            foreach(var orb in IndicatorObject.GetComponent<PuttyCreationIndicator>().SpinningOrbs)
            {
                orb.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Adds more seeds to this creatable object at runtime
    /// </summary>
    /// <param name="seed"></param>
    public void AddSeed(Seed seed)
    {
        // Duplicates are ignored. A seed added here gets no listeners or CollectionTarget; only
        // seeds in the list when Initialise runs are listened to.
        if (!seeds.Contains(seed))
        {
            seeds.Add(seed);
        }
    }

    /// <summary>
    /// Activates this object after all seeds have been collected and the player is away from the object if waitOutsideBounds is true
    /// </summary>
    private void ActivateObject()
    {
        // The object is made active first so the components switched on below belong to an active
        // object.
        gameObject.SetActive(true);

        // Unfix our rigid body
        var rigidParent = GetComponentInParent<Rigidbody2D>();
        if (rigidParent != null)
        {
            // Only the nearest body in the parent chain is unfrozen.
            rigidParent.isKinematic = false;
        }

        if (indicator != null)
        {
            indicator.AllSeedsWereCollected();
        }

        // Start renderer
        var seedRender = GetComponent<Seed>();
        if (seedRender != null)
        {
            seedRender.SetColliderRenderersActive(true);
        }
        else
        {
            // Attempt to enable the skinned mesh render instead
            var mesh = GetComponent<SkinnedMeshRenderer>();
            if (mesh != null)
            {
                mesh.enabled = true;
            }
        }

        // Broadcast created event
        ObjectCreated.Broadcast();

        // Track achievement count if present
        PlayerAchievementTracker.Instance.TrackAddedObjectCount(createdAchievementCount);
    }

    /// <summary>
    /// Checks if either player are not with the initial collider of this object
    /// For the purpose of camera culling which might otherwise lag as it is moving while the object is activated.
    /// </summary>
    /// <returns>Whether a player is within the initial bounds of this object</returns>
    private bool PlayerInBounds()
    {
        // This returns false when no initial bounds were recorded. Only each player's transform
        // position is tested.
        return initialBounds.HasValue && (initialBounds.Value.Contains(PlayerInfo.Instance.PlayerOneData.Transform.position) ||
            initialBounds.Value.Contains(PlayerInfo.Instance.PlayerTwoData.Transform.position));
    }

    /// <summary>
    /// Draw gizmos of any helpful rendering information in the scene apart from the actual rendering
    /// </summary>
    private void OnDrawGizmos()
    {
        if (seeds != null)
        {
            foreach (var seed in seeds)
            {
                if (seed != null)
                {
                    // Draws a line from this object to each of its seeds in the scene view.
                    Gizmos.DrawLine(transform.position, seed.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Doesnt need a clean up
    /// </summary>
    public override void CleanupInitialiseFromEditor()
    {
        // No clean up needed
    }

    /// <summary>
    /// Sets seeds from editor scripts
    /// </summary>
    /// <param name="seeds">The seeds to set</param>
    public override void InitialiseFromEditor(List<Seed> seeds)
    {
        this.seeds = seeds;

        // Apply the seeds and their collection target
        foreach (var seed in seeds)
        {
            // A seed that already has a target keeps it, and an error is logged instead.
            if (seed.CollectionTarget == null)
            {
                seed.CollectionTarget = gameObject.transform;
            }
            else
            {
                Debug.LogError("Seed attached to multiple targets" + seed.name + ", parent: " + seed.transform.parent.gameObject.name);
            }
        }
    }

    /// <summary>
    /// Resets the seed target
    /// </summary>
    public override void Reset()
    {
        // Only the counter, the indicator and the reset event are handled here. The object's
        // active state and bodies are left as they are.
        seedsCollected = 0;

        if (indicator != null)
        {
            indicator.Reset(StartEnabled);
        }

        ResetCreation.Broadcast();
    }
}
