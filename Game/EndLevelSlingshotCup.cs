/*
 * Runs the end-of-level slingshot: it starts the audio for the slingshot stages, launches both
 * players and records the finish, then waits for a key before loading the next scene. Start
 * subscribes to the child JumpTrigger and the SlingshotController, and Update fades a looping
 * tremolo in and out as the controller's state changes. Either the jump trigger or
 * TriggerEndLevelSequence calls InitialiseEndLevel and then ActivateLevelCompleteSequence. That
 * makes the rigidbodies kinematic, saves progress, builds the UI and starts a coroutine that later
 * sets allowAnyKeyPress. FixedUpdate then keeps player one in formation with player two until
 * Update loads another scene on a key press.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class EndLevelSlingshotCup : MonoBehaviour {
    [SerializeField, Tooltip("The prefab for the level complete ui")]
    private GameObject levelCompleteUiPrefab;

    [SerializeField, Tooltip("The sound effect to play when the slingshot occurres")]
    private AudioClip slingshotSound;

    [SerializeField, Tooltip("The tremelo sound to loop when the players are about to slingshot")]
    private AudioClip loopingTremeloClip;

    [SerializeField, Tooltip("The charge up sound effect of the slingshot")]
    private AudioClip chargeUpClip;

    [SerializeField, Tooltip("The slingshot charged clip")]
    private AudioClip fullyChargedClip;

    [SerializeField, Tooltip("The time in seconds for the end level ui to fade in")]
    private float uiFadeTime = 1f;

    [SerializeField, Tooltip("The extra time in seconds it takes the 'press any key to continue' to fade in")]
    private float pressAnyKeyDelay = 1.5f;

    [SerializeField, Tooltip("The emotion event to fire when the blobs fling")]
    private EmotionEvent emotion;

    [SerializeField, Tooltip("The skybox gameobject, will start moving with camera so it never goes out of view when players are slingshotting")]
    private GameObject skyBackground;

    [SerializeField, Tooltip("Alt skybox gameobject, will start moving with camera so it never goes out of view when players are slingshotting")]
    private GameObject altSkyBackground;

    [SerializeField, Tooltip("Whether this slingshot cup is in the homeworld")]
    private bool homeworldSlingshotCup;

    public bool LevelComplete { get; private set; }

    public readonly EventBroadcaster OnLevelComplete = new EventBroadcaster();

    /// <summary>
    /// Movement keys are skipped by the continue check in Update, so a player still holding a
    /// direction does not skip the end screen.
    /// </summary>
    private KeyCode[] ignoreKeys = new KeyCode[] { KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

    private Rigidbody2D playerOne;

    private Rigidbody2D playerTwo;

    private bool endScreenActive;

    /// <summary>
    /// SmoothDamp's velocity state for correctionForce, carried from one fixed step to the next.
    /// </summary>
    private Vector2 correctionForceVel;

    /// <summary>
    /// Smoothed positional error between the players, kept across fixed steps so the formation
    /// eases in rather than snapping.
    /// </summary>
    private Vector2 correctionForce;

    private GameObject levelCompleteUi;

    private const float FLYING_TURBULANCE = 20f;

    private bool allowAnyKeyPress;

    private Vector2 finalPlayerTwoVel;

    private Vector2 finalPlayerOneVel;

    private AudioSource tremeloLoop;

    private AudioSource chargingSound;

    private Coroutine tremeloLoopRoutine;

    private const float TREMELO_FADE_TIME = 1f;

    private bool tremeloFadingIn;

    /// <summary>
    /// Launch velocity used on the jump-trigger path: 60 units per second straight along +x for
    /// both players.
    /// </summary>
    private static readonly Vector2 FINAL_VELOCITY = new Vector2(60f, 0f);
    /// <summary>
    /// Formation offset: PushPlayersToOffsetPositions settles when player one sits 3 units left of
    /// and 2 units below player two.
    /// </summary>
    private static readonly Vector2 RELATIVE_PLAYER_POS = new Vector2(3f, 2f);

    private Timer timer;

    private Animator levelCompleteMedal;

    private MusicManagerComponent musicManager;

    private void Start() {
        // The flag is static and outlives scene loads, so each level resets it here before any
        // trigger can set it.
        EndLevelSlingshotActivated = false;
        PlayerData playerOne = PlayerInfo.Instance.PlayerOneData;
        PlayerData playerTwo = PlayerInfo.Instance.PlayerTwoData;
        this.playerOne = playerOne.PhysicsData.RigidBody;
        this.playerTwo = playerTwo.PhysicsData.RigidBody;

        JumpTrigger jumpTrigger = GetComponentInChildren<JumpTrigger>();
        // Both audio sources are created at runtime on this object; the tremolo starts silent so
        // FadeTremeloLoop can raise it from zero.
        tremeloLoop = gameObject.AddComponent<AudioSource>();
        tremeloLoop.volume = 0f;
        tremeloLoop.clip = loopingTremeloClip;
        tremeloLoop.loop = true;
        tremeloLoop.Stop();

        musicManager = FindObjectOfType<MusicManagerComponent>();
        timer = FindObjectOfType<Timer>();


        chargingSound = gameObject.AddComponent<AudioSource>();
        chargingSound.clip = chargeUpClip;
        chargingSound.loop = false;
        chargingSound.Stop();

        // Jump-trigger path: the launch effects start at once, but input is cut and the players
        // made kinematic only after the trigger's ForceIsolationTime, and then with FINAL_VELOCITY
        // rather than their own velocity.
        jumpTrigger.JumpTriggered.AddListener(() => {
            InitialiseEndLevel();
            LifetimeManager.Instance.DelayedCallback(jumpTrigger.ForceIsolationTime,
                    () => ActivateLevelCompleteSequence(false));
            tremeloLoop.Stop();
            musicManager.PlayLevelCompleteMusic();
            AudioUtilities.PlayClipAtPoint(slingshotSound, Camera.main.transform.position, 1f, false, false);
        });

        SlingshotController ssController = PlayerInfo.Instance.SlingshotController;
        ssController.StartCharging.AddListener(() => {
            chargingSound.Play();
            // The volume follows the current effects setting each time charging starts, not once
            // at load.
            chargingSound.volume = CustomQuality.Instance.EffectsVolume;
        });
        ssController.ChargeInterrupted.AddListener(() => chargingSound.Stop());
        ssController.ChargingComplete.AddListener(() => AudioUtilities.PlayClipAtPoint(fullyChargedClip, Camera.main.transform.position, 1f, false, false));
    }


    /// <summary>
    /// Runs only after SetupKinematicRigidBodies has set endScreenActive.
    /// </summary>
    private void FixedUpdate() {
        if (endScreenActive) {
            PushPlayersToOffsetPositions();
        }
    }

    private void Update() {

        UpdateTremelo();

        // Needs a key press other than a movement key, and only after FadeInEndLevelUI has set
        // allowAnyKeyPress; clearing the flag first means one press loads only one scene.
        if (allowAnyKeyPress && Input.anyKeyDown && !ignoreKeys.Any(Input.GetKeyDown)) {
            allowAnyKeyPress = false;

            bool world3Complete = false;
            // If reading World3Complete throws, the exception is swallowed and the credits branch
            // is skipped.
            try {
                world3Complete = SaveSystem.Instance.World3Complete;
            } catch {
                world3Complete = false;
            }

            if (homeworldSlingshotCup && world3Complete) {
                SceneUtilities.LoadNewScene(0.2f, 0.5f, "Credits");
            } else if (SaveSystem.Instance.ValidMiniLevelIndex(SceneUtilities.CurrentSceneName)) {
                SceneUtilities.LoadNewScene(0.2f, 0.5f, "Mini Level Overworld");
            } else if (SaveSystem.Instance.ValidLevelIndex(SceneUtilities.CurrentSceneName)) {
                var currentLevelIndex = SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName);
                // Level indices 9, 17 and 27 load the cutscene scene instead of the overworld, and
                // the early return stops the overworld load below.
                switch(currentLevelIndex) {
                    case 9:
                    case 17:
                    case 27:
                        SceneUtilities.LoadNewScene(0.2f, 0.5f, "PuttopolisCutscenes");
                        return;
                }
                SceneUtilities.LoadNewScene(0.2f, 0.5f, "Overworld");
            } else {
                SceneUtilities.LoadNewScene(0.2f, 0.5f, "Overworld");
            }
        }
    }

    private void UpdateTremelo() {
        // tremeloFadingIn makes each fade start once per state change, not every frame; a fade-out
        // can only follow a fade-in because the flag starts false.
        if (!tremeloFadingIn && PlayerInfo.Instance.SlingshotController.CurrentState == SlingshotController.SlingshotState.Primed) {
            FadeTremelo(true);
        } else if (tremeloFadingIn && PlayerInfo.Instance.SlingshotController.CurrentState == SlingshotController.SlingshotState.Charging) {
            FadeTremelo(false);
        }
    }

    /// <summary>
    /// Immediate path: unlike the jump trigger, it has no delay and keeps the players' current
    /// velocities.
    /// </summary>
    public void TriggerEndLevelSequence() {
        InitialiseEndLevel();
        ActivateLevelCompleteSequence(true);
    }

    private void InitialiseEndLevel() {
        EndLevelSlingshotActivated = true;
        DuelPlayerCameraManager.Instance.DuelCameraController.LockToPlayers = true;
        PlayerInfo.Instance.PlayerOneData.GraphicsData.JellyAnimationController.Turbulance = FLYING_TURBULANCE;
        PlayerInfo.Instance.PlayerTwoData.GraphicsData.JellyAnimationController.Turbulance = FLYING_TURBULANCE;
        ScreenShake.Instance.AddScreenShakeEvent(1.5f, 0f, 1.5f, 0.25f, 0.25f, 0.5f, null, 10f);
        PlayerInfo.Instance.PlayerOneData.GraphicsData.EmotionController.HandleEvent(emotion);
        PlayerInfo.Instance.PlayerTwoData.GraphicsData.EmotionController.HandleEvent(emotion);

        // With their standard colliders off, the blobs fly through level geometry during the
        // launch.
        PlayerInfo.Instance.PlayerOneData.PhysicsData.StandardCollider.enabled = false;
        PlayerInfo.Instance.PlayerTwoData.PhysicsData.StandardCollider.enabled = false;

        LogAnalytics();

        // Reparenting the sky objects to the main camera makes them follow it while the camera
        // chases the players.
        if (skyBackground != null) {
            skyBackground.transform.parent = Camera.main.transform;
        }
        if (altSkyBackground != null) {
            altSkyBackground.transform.parent = Camera.main.transform;
        }

        if (PlayerInfo.Instance.PlayerOneData.MovementData.MergeController.ColliderChainActive
            || PlayerInfo.Instance.PlayerTwoData.MovementData.MergeController.ColliderChainActive) {
            SteamUtils.Instance.MarkAchievement(Achievement.UnlikelyTrio);
        }
    }

    private void ActivateLevelCompleteSequence(bool useCurrentVelocity) {
        LevelComplete = true;
        PlayerInfo.Instance.TogglePlayerReceiveInput(false);
        SetupKinematicRigidBodies(useCurrentVelocity);
        CreateEndLevelUI();
        StartCoroutine(FadeInEndLevelUI());

        // The finish time comes from the Timer if the scene has one, else from seconds since the
        // level loaded.
        float time = timer != null ? timer.FinishTimer() : Time.timeSinceLevelLoad;

        SaveSystem.SaveMiniLevelData miniLevelData = null;
        bool timeTrialUnlockedAlready = false;
        // A regular level advances the current level and stores seeds and time; the time-trial
        // argument is filled only in a time trial.
        if (SaveSystem.Instance.ValidLevelIndex(SceneUtilities.CurrentSceneName)) {
            SaveSystem.Instance.UpdateCurrentLevel(SaveSystem.CurrentLevelIndex + 1);
            SaveSystem.Instance.UpdateLevelData(SaveSystem.CurrentLevelIndex,
                CollectableSeedManager.Instance.CollectedSeeds,
                time,
                PersistantSceneData.Instance.IsTimeTrial ? new float?(time) : null);
        } else if (SaveSystem.Instance.ValidMiniLevelIndex(SceneUtilities.CurrentSceneName)) {
            // For a mini level, a first finish unlocks its time trial only if the time-trial seed
            // was collected; later finishes keep the lower time, so a stored 42 and a run of 38
            // leave 38.
            miniLevelData = SaveSystem.Instance.GetMiniLevelData(SaveSystem.Instance.GetMiniLevelIndex(SceneUtilities.CurrentSceneName));
            timeTrialUnlockedAlready = miniLevelData.TimeTrialUnlocked;
            if (!miniLevelData.TimeTrialUnlocked) {
                miniLevelData.TimeTrialUnlocked = CollectableTimeTrialSeedManager.Instance.SeedCollected;
            } else {
                miniLevelData.TimeTrialCompleteTime = Mathf.Min(time, miniLevelData.TimeTrialCompleteTime);
            }
        }

        OnLevelComplete.Broadcast(null);
        SaveSystem.Instance.Save();
        GameManager.Instance.ShowSaveIconPopup();

        TimeTrialTimes.TimeTrialMedal? medal = null;

        // A medal is computed only in a time trial or on a mini level whose trial was already
        // unlocked before this run; otherwise null is passed on.
        if (PersistantSceneData.Instance.IsTimeTrial || timeTrialUnlockedAlready) {
            if (SaveSystem.Instance.IsMiniLevel(SceneUtilities.CurrentSceneName)) {
                medal = TimeTrialTimes.Instance.GetMiniLevelMedal(SaveSystem.Instance.GetMiniLevelIndex(SceneUtilities.CurrentSceneName), time);
            } else {
                medal = TimeTrialTimes.Instance.GetMedal(SaveSystem.Instance.GetLevelIndex(SceneUtilities.CurrentSceneName), time);
            }
        }
        PersistantSceneData.Instance.SetLevelComplete(medal);
    }

    /// <summary>
    /// Velocities are stored before the bodies go kinematic so that PushPlayersToOffsetPositions
    /// can aim player one at player two's stored velocity; a kinematic body keeps moving at the
    /// velocity set here.
    /// </summary>
    private void SetupKinematicRigidBodies(bool useCurrentVelocity) {
        if (useCurrentVelocity) {
            finalPlayerOneVel = playerOne.velocity;
            finalPlayerTwoVel = playerTwo.velocity;
        } else {
            finalPlayerOneVel = FINAL_VELOCITY;
            finalPlayerTwoVel = FINAL_VELOCITY;
        }
        playerOne.isKinematic = true;
        playerTwo.isKinematic = true;
        playerOne.velocity = finalPlayerOneVel;
        playerTwo.velocity = finalPlayerTwoVel;
        endScreenActive = true;
    }



    /// <summary>
    /// With the defaults the medal shows after 1 s and key presses are accepted after 2.5 s.
    /// </summary>
    private IEnumerator FadeInEndLevelUI() {
        yield return new WaitForSeconds(uiFadeTime);
        if(levelCompleteMedal != null) {
            levelCompleteMedal.SetTrigger("showmedal");
        }

        yield return new WaitForSeconds(pressAnyKeyDelay);
        allowAnyKeyPress = true;
    }

    /// <summary>
    /// levelCompleteMedal is assigned only when a time-trial medal was earned or a mini level's
    /// time-trial seed was collected; otherwise it stays null and FadeInEndLevelUI skips the medal
    /// animation.
    /// </summary>
    private void CreateEndLevelUI() {
        levelCompleteUi = Instantiate(levelCompleteUiPrefab);
        GameObject medal = levelCompleteUi.transform.Find("Medal").gameObject;
        if (timer != null && PersistantSceneData.Instance.IsTimeTrial
            && timer.AchievedMedal != TimeTrialTimes.TimeTrialMedal.None) {
            levelCompleteMedal = medal.GetComponent<Animator>();
            medal.GetComponent<MedalSprite>().SetMedal(timer.AchievedMedal);
        } else if(SaveSystem.Instance.IsMiniLevel(SceneUtilities.CurrentSceneName) && CollectableTimeTrialSeedManager.Instance.SeedCollected) {
            levelCompleteMedal = medal.GetComponent<Animator>();
            medal.GetComponent<MedalSprite>().ShowTimeTrialSeed();
        }
    }

    /// <summary>
    /// Only player one is steered. The error is player one's position minus player two's, plus
    /// RELATIVE_PLAYER_POS, and it reaches zero in formation. Example: with both at the same spot
    /// the error is (3,2); once correctionForce reaches it, a velocity of (60,0) becomes (58.5,-1)
    /// and is then averaged with player two's (60,0) to give (59.25,-0.5).
    /// </summary>
    private void PushPlayersToOffsetPositions() {
        Vector2 targetOffsetAlteration = (Vector2)playerOne.transform.position - (Vector2)playerTwo.transform.position + RELATIVE_PLAYER_POS;
        // In FixedUpdate, Time.deltaTime returns the fixed timestep.
        correctionForce = Vector2.SmoothDamp(correctionForce, targetOffsetAlteration, ref correctionForceVel, 0.1f, Mathf.Infinity, Time.deltaTime);
        Vector2 finalVelocity = playerOne.velocity - (correctionForce / 2f);
        finalVelocity -= (finalVelocity - finalPlayerTwoVel) / 2f;
        playerOne.velocity = finalVelocity;
    }

    /// <summary>
    /// Stopping any running fade first keeps two coroutines from fighting over the volume.
    /// </summary>
    private void FadeTremelo(bool fadeIn) {
        tremeloFadingIn = fadeIn;
        if (tremeloLoopRoutine != null) {
            StopCoroutine(tremeloLoopRoutine);
        }
        tremeloLoopRoutine = StartCoroutine(FadeTremeloLoop(fadeIn));
    }

    /// <summary>
    /// Volume runs linearly from 0 to 1 over TREMELO_FADE_TIME, or from 1 to 0 when fading out,
    /// scaled each frame by the effects volume; the final assignment makes sure the end value is
    /// reached despite frame steps.
    /// </summary>
    private IEnumerator FadeTremeloLoop(bool fadeIn) {
        float startVolume = tremeloLoop.volume;
        float time = 0f;
        tremeloLoop.Play();

        while (time < TREMELO_FADE_TIME) {
            float volume = Mathf.InverseLerp(0, TREMELO_FADE_TIME, time);
            if (!fadeIn) {
                volume = 1 - volume;
            }
            tremeloLoop.volume = volume * CustomQuality.Instance.EffectsVolume;
            time += Time.deltaTime;
            yield return null;
        }
        tremeloLoop.volume = (fadeIn ? 1 : 0) * CustomQuality.Instance.EffectsVolume;
        if (!fadeIn) {
            tremeloLoop.Stop();
        }
        tremeloLoopRoutine = null;
    }

    private void LogAnalytics() {
        AnalyticsManager.SendGameAnalyticsProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete,
            SaveSystem.Instance.CurrentWorldName,
            SceneUtilities.CurrentSceneName,
            CollectableSeedManager.Instance.CollectedSeeds);

        // The design event's name includes the scene name, and its value is seconds since the
        // level loaded.
        AnalyticsManager.SendGameAnalyticsDesignEvent("levelcompletetime:" + SceneUtilities.CurrentSceneName, Time.timeSinceLevelLoad);
    }

    public static bool EndLevelSlingshotActivated { get; private set; }
}
