/*
 * Acts as one checkpoint: it registers itself with the scene's RespawnSystem, becomes a respawn
 * point when a player's blob trigger enters it, and drives its particle effect through both
 * players' approach and respawn events. If a player dies while this is the shared point and that
 * player has no personal point active, it kills any player still alive and fades to white. Behind
 * the white screen it resets its listed RespawnResettable objects and interval togglers, then
 * fades back. The static ResettingObjects flag is raised during that reset and holds
 * RespawnPlayerComponent back from respawning. Reaching the checkpoint also sends analytics
 * progression and section-time events.
 */
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Helper;
using UnityEngine;

[LinkedDocumentation("https://docs.google.com/document/d/checkpoint-documentation-placeholder/edit")]
public class RespawnComponent : MonoBehaviour {

    /// <summary>
    /// CheckpointReached carries a CheckpointReachedEventArgs with the entering player's
    /// GameObject; the three respawn events are broadcast with null.
    /// </summary>
    public readonly EventBroadcaster CheckpointReached = new EventBroadcaster();
    public readonly EventBroadcaster PlayerRespawn = new EventBroadcaster();
    public readonly EventBroadcaster PlayerOneRespawn = new EventBroadcaster();
    public readonly EventBroadcaster PlayerTwoRespawn = new EventBroadcaster();

    /// <summary>
    /// Number of particles in the single burst played when the checkpoint is reached.
    /// </summary>
    private const int checkpointReachedBurstParticleCount = 30;

    private static readonly Color checkpointReachedParticleColour = new Color32(223, 128, 255, 255);

    /// <summary>
    /// The excite speed is used for the reach burst and while a player flies back here; the regular
    /// speed is used at rest.
    /// </summary>
    private const float checkpointParticleExciteSpeed = 3.0f;
    private const float checkpointParticleRegularSpeed = 0.7f;

    /// <summary>
    /// Emission is 60 while a player is moving to this point and 5 otherwise.
    /// </summary>
    private const float checkpointStandardEmissionRate = 5.0f;
    private const float checkpointRespawnEmissionRate = 60.0f;

    //Controls which objects are affected by respawning from this checkpoint
    [SerializeField]
    [Tooltip("List of all objects that should be reset if the players respawn at this checkpoint")]
    private List<RespawnResettable> resetObjects;
    /// <summary>
    /// These timers are reset in the same fade callback, after resetObjects.
    /// </summary>
    [SerializeField]
    [Tooltip("List of all interval time togglers to reset")]
    private List<TimeIntervalObjectToggler> resetTimeObjects;

    [SerializeField]
    [Tooltip("Initializes the scene of the current spawn point.")]
    private bool initialSpawnPoint;

    /// <summary>
    /// Set to true in Start and read only by OnDrawGizmos, so outside play mode the gizmo colour
    /// comes from initialSpawnPoint instead.
    /// </summary>
    private bool triggered;

    [SerializeField]
    [Tooltip("If the checkpoint triggers once or many times when triggered.")]
    private bool triggerOnce;

    [SerializeField]
    [Tooltip("Whether this checkpoint only activates for player one")]
    private bool playerOneOnly;

    [SerializeField]
    [Tooltip("Whether this checkpoint only activates for player two")]
    private bool playerTwoOnly;

    [SerializeField]
    [Tooltip("The checkpoint animation prefab to instantiate when the player reaches this checkpoint")]
    private GameObject checkpointAnimationPrefab;
	
	/// <summary>
	/// Shared by all checkpoints: the Time.time of the last section timing, subtracted from the
	/// current time to get each section's duration.
	/// </summary>
	private static float LastCheckpointTime;

    /// <summary>
    /// Only sets the radius of the wire sphere drawn by OnDrawGizmos.
    /// </summary>
    public float detectionRadius = 1.0f;

    /// <summary>
    /// Payload stored under the key "Player"; GetValidArguments declares that key as a GameObject.
    /// </summary>
    public class CheckpointReachedEventArgs : GenericEventArguments {
        public const string PlayerName = "Player";
        public CheckpointReachedEventArgs(GameObject player) {
            SetArgument(PlayerName, player);
        }
        public GameObject Player => GetArgument<GameObject>(PlayerName);
        public override Dictionary<string, System.Type> GetValidArguments() {
            var validArgs = new Dictionary<string, System.Type>();
            validArgs.Add(PlayerName, typeof(GameObject));
            return validArgs;
        }
    }

    /// <summary>
    /// Static, so it covers every checkpoint: true from the start of a reset in TriggerResetRespawn
    /// until its fade callback has finished.
    /// </summary>
    public static bool ResettingObjects { get; private set; }
    /// <summary>
    /// RespawnPlayerComponent reads this on the shared point to choose an instant respawn over the
    /// flight back.
    /// </summary>
    public bool HasResetObjects => resetObjects.Count > 0;

    /// <summary>
    /// Stops a second reset from starting while one is still pending.
    /// </summary>
    private bool resetRespawnRunning;

    private PlayerData checkpointPlayer;

    private CheckpointAnimation checkpointAnimation;

    private ParticleSystem checkpointParticleSystem;

    private void Awake() {
		//If the game time is low then the game just started so reset the last checkpoint time
        if(Time.frameCount < 10) {
            LastCheckpointTime = 0;
        }
		
        // Registering in Awake puts every scene checkpoint in the x-sorted list before a trigger
        // asks for its index.
        RespawnSystem.Instance.AddRespawnPoint(gameObject);
    }

    private void Start() {
        triggered = true;
        // If several checkpoints are flagged as initial, whichever Start runs last becomes the
        // shared point.
        if(initialSpawnPoint) {
            RespawnSystem.Instance.CurrentRespawnPoint = this;
        }

        // Uses the first ParticleSystem under the parent object; the particle helpers below do
        // nothing if none is found.
        checkpointParticleSystem = transform.parent.gameObject.GetComponentInChildren<ParticleSystem>();

        // Every checkpoint listens to both players, so any respawn puts each checkpoint's
        // particles back to the resting colour, speed and rate and fires its PlayerRespawn.
        PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(OnPlayerRespawn);
        PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(OnPlayerRespawn);

        // During a flight back, only the checkpoint that is that player's CurrentRespawnPoint
        // excites its particles in the player's colour.
        PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerEvents.MovingToRespawn.AddListener(() => {
            if(PlayerInfo.Instance.PlayerOneData.GameplayData.RespawnComponent.CurrentRespawnPoint == this) {
                SetParticleSystemColour(PlayerInfo.Instance.PlayerOneData.GraphicsData.CharacterData.Colour);
                SetParticleSystemSpeed(checkpointParticleExciteSpeed);
                SetParticleEmissionRate(checkpointRespawnEmissionRate);
            }
        });
        PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerEvents.MovingToRespawn.AddListener(() => {
            if(PlayerInfo.Instance.PlayerTwoData.GameplayData.RespawnComponent.CurrentRespawnPoint == this) {
                SetParticleSystemColour(PlayerInfo.Instance.PlayerTwoData.GraphicsData.CharacterData.Colour);
                SetParticleSystemSpeed(checkpointParticleExciteSpeed);
                SetParticleEmissionRate(checkpointRespawnEmissionRate);
            }
        });

        // Per-player respawn events, fired by every checkpoint whichever point the player used.
        PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => {
            PlayerOneRespawn.Broadcast(null);
        });
        PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerEvents.PlayerRespawned.AddListener(() => {
            PlayerTwoRespawn.Broadcast(null);
        });

        // The reset starts only if this is the shared point and the dying player has no personal
        // point active; the other player's flag is not checked.
        PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerKilled.AddListener(() => {
            if(!RespawnSystem.Instance.PlayerOneActivated && RespawnSystem.Instance.CurrentRespawnPoint == this) {
                TriggerResetRespawn();
            }
        });
        PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerKilled.AddListener(() => {
            if(!RespawnSystem.Instance.PlayerTwoActivated && RespawnSystem.Instance.CurrentRespawnPoint == this) {
                TriggerResetRespawn();
            }
        });
    }

    private void OnPlayerRespawn() {
        SetParticleSystemSpeed(checkpointParticleRegularSpeed);
        SetParticleSystemColour(checkpointReachedParticleColour);
        SetParticleEmissionRate(checkpointStandardEmissionRate);

        PlayerRespawn.Broadcast(null);
    }

    /// <summary>
    /// When this is already the shared point, everything except the triggerOnce check is skipped.
    /// </summary>
    private void OnBlobTriggerEnter(BlobTriggerCollision collision) {
        if(this != RespawnSystem.Instance.CurrentRespawnPoint) {
            // The wrong player for a player-only checkpoint returns here, before the triggerOnce
            // check, so that player never uses the checkpoint up.
            if(playerOneOnly && collision.PlayerData != PlayerInfo.Instance.PlayerOneData) {
                return;
            } else if(playerTwoOnly && collision.PlayerData != PlayerInfo.Instance.PlayerTwoData) {
                return;
            }

            // A player-only checkpoint sets only that player's point and flag. It never becomes
            // the shared point, so it reacts to every entry. A shared checkpoint clears both
            // flags, so both players return to it.
            if(playerOneOnly) {
                RespawnSystem.Instance.PlayerOneRespawnPoint = this;
                RespawnSystem.Instance.PlayerOneActivated = true;
            } else if(playerTwoOnly) {
                RespawnSystem.Instance.PlayerTwoRespawnPoint = this;
                RespawnSystem.Instance.PlayerTwoActivated = true;
            } else {
                RespawnSystem.Instance.CurrentRespawnPoint = this;

                RespawnSystem.Instance.PlayerOneActivated = false;
                RespawnSystem.Instance.PlayerTwoActivated = false;
            }

            CheckpointReached.Broadcast(new CheckpointReachedEventArgs(collision.PlayerData.GameObject));

            // Clearing the prefab after the first instantiation makes the animation play only on
            // the first visit.
            var checkpointPlayer = collision.PlayerData;
            if(checkpointAnimationPrefab != null) {
                checkpointAnimation = PrefabHelper.Instantiate(checkpointAnimationPrefab, collision.PlayerData.GameObject,Vector3.zero).GetComponent<CheckpointAnimation>();
                checkpointAnimation.InitCheckpointAnimation(checkpointPlayer, transform.parent);
                checkpointAnimationPrefab = null;
            }

            // Start speed applies at emission, so the 30-particle burst leaves at the excite speed
            // and only later particles use the regular speed.
            SetParticleSystemColour(checkpointReachedParticleColour);
            SetParticleSystemSpeed(checkpointParticleExciteSpeed);

            BurstParticleSystem(checkpointReachedBurstParticleCount);

            SetParticleSystemSpeed(checkpointParticleRegularSpeed);

            // Position in the x-sorted list, so checkpoints are numbered from left to right; -1 if
            // this object is not registered.
            var respawnPointIndex = RespawnSystem.Instance.GetRespawnPointIndex(this.gameObject);

            AnalyticsManager.SendGameAnalyticsProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, SaveSystem.Instance.CurrentWorldName, SceneUtilities.CurrentSceneName,
                                                               $"Section {respawnPointIndex}", CollectableSeedManager.Instance.CollectedSeeds);

            // Reports the time since the last timed checkpoint for the section before this one.
            // For example, reaching index 2 at 95 s after a timing at 60 s sends 35 for section1.
            // Index 0 sends nothing and leaves LastCheckpointTime unchanged.
            if(respawnPointIndex > 0){
                float time = Time.time - LastCheckpointTime;
                AnalyticsManager.SendGameAnalyticsDesignEvent($"sectiontime:{SceneUtilities.CurrentSceneName}:section{respawnPointIndex-1}", time);
                LastCheckpointTime = Time.time;
            }

            // The player's own CheckpointReached event is suppressed for the first 3 seconds after
            // the level loads.
            if(Time.timeSinceLevelLoad > 3.0f) {
                collision.PlayerData.GameplayData.PlayerEvents.CheckpointReached();
            }

            if(FileLogger.LoggingActive) {
                FileLogger.Log("checkpoint reached", gameObject.transform.parent.gameObject.name);
            }
        }

        // This also runs when this is already the current point, so any entry that passed the
        // player filters disables a one-time checkpoint.
        if(triggerOnce) {
            GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Does nothing if a reset is already running or there is nothing to reset; otherwise it kills
    /// any living player, then resets under a white fade.
    /// </summary>
    private void TriggerResetRespawn() {
        if(resetRespawnRunning || resetObjects.Count == 0) {
            return;
        }

        // This is set before the kills: if KillPlayer raises PlayerKilled, the listeners in Start
        // call back into this method and return at once.
        resetRespawnRunning = true;
        if(!PlayerInfo.Instance.PlayerOneData.State.Dead) {
            PlayerInfo.Instance.PlayerOneData.GameplayData.KillPlayer();
        }

        if(!PlayerInfo.Instance.PlayerTwoData.State.Dead) {
            PlayerInfo.Instance.PlayerTwoData.GameplayData.KillPlayer();
        }

        ResettingObjects = true;

        // Objects are reset in the callback of the fade to white, and the fade back starts only
        // afterwards. Null entries, which include destroyed objects, are skipped.
        ScreenFade.Instance.StartFade(Color.white, null, 0.0f, 0.5f, true, () => {
            foreach(RespawnResettable obj in resetObjects) {
                if(obj != null) {
                    obj.ResetObject();
                }
            }

            foreach(TimeIntervalObjectToggler togger in resetTimeObjects) {
                if(togger != null) {
                    togger.ResetTimer();
                }
            }

            resetRespawnRunning = false;
            ResettingObjects = false;

            ScreenFade.Instance.StartFade(Color.white, null, 0.0f, 0.5f, false, null);
        });
    }

    /// <summary>
    /// Outer circles show green for the current shared point, or for the initial point in edit
    /// mode, and red otherwise. The inner circle shows green, red or grey for an enabled, disabled
    /// or missing Collider2D.
    /// </summary>
    private void OnDrawGizmos() {
        var pos = transform.position;
        Gizmos.DrawLine(new Vector3(pos.x - 0.1f, transform.position.y), new Vector3(transform.position.x + 0.1f, transform.position.y));
        Gizmos.DrawWireSphere(transform.position, detectionRadius);

        if(triggered) {
            // Positions are compared rather than references, so any point at the same position
            // also shows green.
            if(transform.position == RespawnSystem.Instance.CurrentRespawnPoint.transform.position)
                Gizmos.color = Color.green;
            else
                Gizmos.color = Color.red;
        } else {
            if(initialSpawnPoint) {
                Gizmos.color = Color.green;
            } else {
                Gizmos.color = Color.red;
            }
        }

        Gizmos.DrawWireSphere(transform.position - new Vector3(0.5f, 0F, 0F), 0.25F);
        Gizmos.DrawWireSphere(transform.position - new Vector3(-0.5f, 0F, 0F), 0.25F);
        Gizmos.DrawWireSphere(transform.position, 0.5F);

        if(this.GetComponent<Collider2D>()) {
            if(this.GetComponent<Collider2D>().enabled) {
                Gizmos.color = Color.green;
            } else {
                Gizmos.color = Color.red;
            }
        } else {
            Gizmos.color = Color.grey;
        }

        Gizmos.DrawWireSphere(transform.position, 0.25F);
    }

    /// <summary>
    /// Keeps the two player-only flags exclusive; if both are ticked, player one keeps its flag.
    /// </summary>
    private void OnValidate() {
        if(playerOneOnly && playerTwoOnly) {
            playerTwoOnly = false;
        }
    }

    /// <summary>
    /// This and the helpers below do nothing when no particle system was found.
    /// </summary>
    private void SetParticleSystemColour(Color colour) {
        if(checkpointParticleSystem != null) {
            checkpointParticleSystem.startColor = colour;
        }
    }

    private void SetParticleSystemSpeed(float speed) {
        if(checkpointParticleSystem != null) {
            checkpointParticleSystem.startSpeed = speed;
        }
    }

    private void SetParticleEmissionRate(float rate) {
        if(checkpointParticleSystem != null) {
            // The emission module is a handle to the live system, so setting rate on this local
            // copy changes the system itself.
            var em = checkpointParticleSystem.emission;
            em.rate = rate;
        }
    }

    /// <summary>
    /// Emits the burst at once and makes sure the system is playing.
    /// </summary>
    private void BurstParticleSystem(int amount) {
        if(checkpointParticleSystem != null) {
            checkpointParticleSystem.Emit(amount);
            checkpointParticleSystem.Play();
        }
    }
}
