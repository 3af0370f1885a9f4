/*
 * Groups the seeds and collection targets under one object and links them together (editor or
 * runtime), then tracks collection progress. Setup picks one of three modes: ordered, single
 * target or multiple targets. Each seed's collection events raise the counters, and a timed
 * section starts a reset countdown on the first collection. Update then broadcasts SectionComplete
 * once, when the current section has all its seeds. The static CurrentLevelSection and
 * SectionStarted are shared by every section in the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AreaTriggerComponent))]
[LinkedDocumentation("https://docs.example/developer-level-sections")]
public class LevelSection : MonoBehaviour {

    [SerializeField, Tooltip("Does this section have a timed reset")] private bool isTimed;
    private bool isCurrentlyTiming = false;
    [SerializeField, Tooltip("The time (s) until the section resets")] private float resetTime;
    [SerializeField, Tooltip("Does this section require the player to collect the putty in order")] private bool isOrdered;

    private int currentCollectionIndex;

    private List<Seed> seeds;
    private List<CreatableObject> seedTargets = new List<CreatableObject>();
    private List<GameObject> puttySeedIndicators = new List<GameObject>();
    private int seedsCollected;

    public static int SectionsInLevel {
        get {
            // Searches the scene on every read, so the count reflects sections present at that
            // moment.
            return FindObjectsOfType<LevelSection>().Count();
        }
    }

    public bool IsTimed {
        get { return isTimed; }
    }

    public float ResetTime {
        get { return resetTime; }
        set { resetTime = value; }
    }

    public bool IsOrdered {
        get { return isOrdered; }
    }

    public int CurrentCollectionIndex {
        get { return currentCollectionIndex; }
    }

    public List<Seed> Seeds {
        get { return seeds; }
    }

    public int SeedTargetNumber {
        get { return seedTargets.Count; }
    }

    public int SeedCount {
        get { return Seeds.Count; }
    }

    public bool SectionIsComplete { get; private set; }

    public static LevelSection CurrentLevelSection;
    public static readonly EventBroadcaster SectionStarted = new EventBroadcaster();

    private bool fired;

    public readonly EventBroadcaster SectionComplete = new EventBroadcaster();

    public void InitialiseFromEditor() {

        // Cleanup runs first so that setting up again does not keep old links or duplicate
        // indicators.
        CleanupInitialiseFromEditor();
        seeds = GetComponentsInChildren<Seed>().ToList();
        seedTargets = GetComponentsInChildren<CreatableObject>().ToList();

        if (isOrdered) {
            CreateOrderedLevelSection();
        } else if (seedTargets.Count == 1) {
            CreateSingleTargetLevelSection(seedTargets.First(), seeds);
        } else {
            CreateMultipleTargetSection();
        }
        // Runs after the mode setup, so an empty section is only logged, not skipped.
        if(seedTargets.Count == 0) {
            Debug.LogError("No Collection Targets found in this Level Section (for section: " + gameObject.name + ")");
        }
    }

    private void CreateMultipleTargetSection() {
        foreach (CreatableObject target in seedTargets) {
            if (target != null) {
                target.Initialise();
            }
        }
    }

    /// <summary>
    /// The target's indicator is recorded so that the next cleanup destroys it.
    /// </summary>
    private void CreateSingleTargetLevelSection(CreatableObject target, List<Seed> seeds) {
        if (target != null && seeds != null) {
            target.InitialiseFromEditor(seeds);
        }

        if (target != null) {
            target.Initialise();
            puttySeedIndicators.Add(target.IndicatorObject);
        }
    }

    /// <summary>
    /// Seeds are sorted by Index; each seed after the first becomes a disabled target, getting a
    /// CreatableObject if it has none. Other CreatableObjects follow, and those without a Seed
    /// receive the last seed. With seeds of index 0, 1 and 2 and one plain target, the targets are
    /// [seed 1, seed 2, plain] and the plain target receives seed 2. Only the first target starts
    /// enabled with its indicator shown. Errors are logged, not thrown.
    /// </summary>
    private void CreateOrderedLevelSection() {
        try {
            this.seeds = seeds.OrderBy(x => x.Index).ToList();
            seedTargets = new List<CreatableObject>();

            foreach (Seed seed in seeds) {
                if (seed != seeds.First()) {
                    CreatableObject creatableObj = seed.gameObject.GetComponent<CreatableObject>();
                    if (creatableObj == null) {
                        seed.gameObject.AddComponent<CreatableObject>().Initialise();
                    }
                    seed.StartEnabled = false;
                    seedTargets.Add(seed.gameObject.GetComponent<CreatableObject>());
                }
            }

            IEnumerable<CreatableObject> otherTargets = GetComponentsInChildren<CreatableObject>().Where(t => !seedTargets.Contains(t));
            seedTargets.AddRange(otherTargets);

            foreach (CreatableObject target in seedTargets) {
                if (target.gameObject.GetComponent<Seed>() == null) {
                    target.GetComponent<CreatableObject>().AddSeed(seeds.Last());
                }

                if (target != null) { target.Initialise(); }

                if (target != seedTargets.First()) {
                    CreatableObject obj2 = target.gameObject.GetComponent<CreatableObject>();
                    if (obj2.IndicatorObject != null) {
                        obj2.IndicatorObject.SetActive(false);
                    }

                    obj2.StartEnabled = false;
                } else {
                    CreatableObject obj2 = target.gameObject.GetComponent<CreatableObject>();
                    obj2.StartEnabled = true;
                    if (obj2.IndicatorObject != null) {
                        obj2.IndicatorObject.SetActive(true);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("An error occurred setting up level section: " + gameObject.name + ", " + e.Message + "\n" + e.StackTrace);
        }
    }

    public void CleanupInitialiseFromEditor() {
        // Unlinks seeds from their targets, restores target indicators, then destroys recorded
        // indicators plus any PuttyCreationIndicator children, leaving empty lists.
        if (seeds == null) seeds = new List<Seed>();
        foreach (Seed seed in seeds) {
            if (seed != null) {
                seed.CollectionTarget = null;
            }
        }

        seeds = new List<Seed>();
        foreach (CreatableObject target in seedTargets) {
            if (target != null) {
                target.CleanupInitialiseFromEditor();
                GameObject obj = target.gameObject.GetComponent<CreatableObject>().IndicatorObject;
                if (obj != null) {
                    obj.SetActive(true);
                }
            }
        }

        this.seedTargets = new List<CreatableObject>();

        foreach (PuttyCreationIndicator indicator in GetComponentsInChildren<PuttyCreationIndicator>()) {
            puttySeedIndicators.Add(indicator.gameObject);
        }
        foreach (GameObject obj in puttySeedIndicators) {
            DestroyImmediate(obj);
        }

        puttySeedIndicators = new List<GameObject>();
    }


    /// <summary>
    /// Runtime entry point: builds the links as in the editor, then subscribes to each seed's
    /// events. Sections initialised later overwrite CurrentLevelSection until a player enters one.
    /// </summary>
    public void Initialise() {
        InitialiseFromEditor();
        foreach (Seed seed in seeds) {
            if (seed != null) {
                seed.Initialise();
                seed.ConfettiCollected.AddListener(SeedCollected);
                seed.CollectionComplete.AddListener(SeedCompleted);
            }
        }

        GetComponent<AreaTriggerComponent>().TriggerEnterEvent.AddListener(LevelSectionTriggerEnterEvent);
        CurrentLevelSection = this;
    }

    /// <summary>
    /// Holds event data for the LevelSection (e.g. its component).
    /// </summary>
    public class LevelSectionEventArguments : GenericEventArguments {

        public const string LevelSectionName = "LevelSection";

        public LevelSectionEventArguments(LevelSection levelSection) {
            this.SetArgument(LevelSectionName, levelSection);
        }

        public LevelSection LevelSection {
            get { return GetArgument<LevelSection>(LevelSectionName); }
        }

        /// <summary>
        /// Declares the one argument key and its type that this payload accepts.
        /// </summary>
        public override Dictionary<string, Type> GetValidArguments() {
            var args = new Dictionary<string, Type>();
            args.Add(LevelSectionName, typeof(LevelSection));
            return args;
        }
    }

    private void LevelSectionTriggerEnterEvent(object data) {
        var args = (CollisionHandler.TriggerEventArguments) data;
        CurrentLevelSection = this;
        SectionStarted.Broadcast(new LevelSectionEventArguments(this));
        if (FileLogger.LoggingActive) {
            FileLogger.Log("level section started", CurrentLevelSection.name);
        }
    }

    /// <summary>
    /// In an ordered section the next seed is switched on and the target at the same position gets
    /// its indicator. After the first completion, seedsCollected is 1, so seeds[1] and
    /// seedTargets[1] are enabled.
    /// </summary>
    private void SeedCompleted(object data) {
        var args = (ConfettiCollectedEventArguments) data;
        seedsCollected += 1;
        currentCollectionIndex += 1;

        if (isOrdered && seedsCollected < seeds.Count) {
            seeds.ElementAt(seedsCollected).gameObject.SetActive(true);
            seedTargets.ElementAt(seedsCollected).gameObject.GetComponent<CreatableObject>().EnableIndicator();
        }

        if (FileLogger.LoggingActive) {
            FileLogger.Log("seed collected", seedsCollected.ToString());
        }

    }

    private void SeedCollected(object data) {

        var args = (ConfettiCollectedEventArguments) data;
        // The first collection in a timed section starts one countdown; isCurrentlyTiming blocks
        // more until ResetLevelSection clears it. The coroutine runs on LifetimeManager, not on
        // this object.
        if (isTimed && !(isCurrentlyTiming)) {
            isCurrentlyTiming = true;
            LifetimeManager.Instance.StartCoroutine(TimedLevelSection(resetTime));
        }
    }

    private IEnumerator TimedLevelSection(float time) {
        yield return new WaitForSeconds(time);
        if (seedsCollected < SeedCount) {
            ResetLevelSection();
        }
    }

    /// <summary>
    /// Resets every seed and target and zeroes the counters so collection starts over.
    /// </summary>
    public void ResetLevelSection() {
        foreach (Seed seed in seeds) {
            seed.Reset();
        }
        foreach (CreatableObject target in seedTargets) {
            target.Reset();
        }

        isCurrentlyTiming = false;
        seedsCollected = 0;
        currentCollectionIndex = 0;
    }

    private void Update() {
        // Only the current section checks for completion; a section with no seeds completes as
        // soon as it becomes current, since 0 equals 0.
        if(CurrentLevelSection != this) {
            return;
        }

        // fired makes SectionComplete broadcast only once.
        if (seedsCollected == SeedCount && !fired) {
            SectionIsComplete = true;
            fired = true;
            SectionComplete.Broadcast(null);
            SwitchVibrationController.Instance.AddEvent(SwitchVibrationEventPresets.HardLongRelease);
        }

        if (seedsCollected > SeedCount) {
            Debug.LogError("Too many seeds collected in section. This is bad" + this);
        }
    }

    private void OnDestroy() {
        // SectionStarted is static, so destroying any section removes every listener, including
        // those added by other sections.
        SectionStarted.ClearListeners();
    }
}
