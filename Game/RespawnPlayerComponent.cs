/*
 * Handles one player's death and return. When the player is killed, it hides the player and holds
 * it at the death spot for a countdown of physics steps. It then either places the player straight
 * at its respawn point or flies it there over one second before respawning. The point is the
 * player's own checkpoint when RespawnSystem has that player's flag set, otherwise the shared one.
 * Respawning waits while a checkpoint reset is running, lifts the spawn clear of boxes, can drop
 * the player onto a stuck partner out of camera range and merge them, and broadcasts
 * PlayerRespawned.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class RespawnPlayerComponent : MonoBehaviour {

    /// <summary>
    /// PlayerRespawned fires at the end of RespawnPlayer; MovingToRespawn fires as the flight back
    /// begins.
    /// </summary>
    public readonly EventBroadcaster PlayerRespawned = new EventBroadcaster();
    public readonly EventBroadcaster MovingToRespawn = new EventBroadcaster();

    private bool playerIsRespawning;

    /// <summary>
    /// Counts down by one per FixedUpdate, so respawnDelay is in physics steps; for example, 70
    /// steps last 1.4 s with a 0.02 s fixed step.
    /// </summary>
    private float respawnTimer;
    public float LastRespawnTime { get; private set; }
    private float respawnDelay = 70.0f;
    /// <summary>
    /// Passed as the speed modifier, so the flight takes 1 / 1.0 = 1 second.
    /// </summary>
    private const float MoveToRespawnTime = 1.0f;

    [SerializeField]
    private GameObject respawnTrailParticles;

    private Vector2 deathLocation;

    /// <summary>
    /// Gamepad respawn presses are cleared by FixedUpdate on frames divisible by 5, so two presses
    /// must land between clears.
    /// </summary>
    private int respawnButtonTriggerCount;

    private PlayerData playerData;
    private PlayerData otherPlayer;

    private ParticleSystem[] respawnTrail;
    private Transform respawnDistanceTrail;

    /// <summary>
    /// These are the colliders of every MergeTarget that has a Rigidbody2D, gathered once in Start;
    /// objects created later are not checked.
    /// </summary>
    private Collider2D[] boxColliders;

    public RespawnComponent CurrentRespawnPoint {
        get {
            if(playerData == PlayerInfo.Instance.PlayerOneData && RespawnSystem.Instance.PlayerOneActivated) {
                return RespawnSystem.Instance.PlayerOneRespawnPoint;
            } else if(playerData == PlayerInfo.Instance.PlayerTwoData && RespawnSystem.Instance.PlayerTwoActivated) {
                return RespawnSystem.Instance.PlayerTwoRespawnPoint;
            } else {
                return RespawnSystem.Instance.CurrentRespawnPoint;
            }
        }
    }

    private void Start() {
        playerData = PlayerInfo.Instance.GetPlayerData(gameObject);
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(playerData);

        playerData.GameplayData.PlayerKilled.AddListener(PlayerWasKilled);

        respawnTrail = respawnTrailParticles.GetComponentsInChildren<ParticleSystem>();
        // Detaching the trail lets it be positioned in world space along the flight path.
        respawnDistanceTrail = respawnTrailParticles.transform.Find("Putty Trail");
        respawnDistanceTrail.parent = null;

        boxColliders = FindObjectsOfType<MergeTarget>().Where(b => b.GetComponent<Rigidbody2D>() != null).Select(b => b.GetComponent<Collider2D>()).ToArray();

        // Characters whose data name contains "Orange" get a fixed orange trail instead of their
        // character colour.
        var trailCol = playerData.GraphicsData.CharacterData.Colour;
        if(playerData.GraphicsData.CharacterData.name.Contains("Orange")) {
            trailCol = new Color32(255, 132, 0, 255);
        }

        for(var i = 0; i < respawnTrail.Length; i++) {
            respawnTrail[i].startColor = trailCol;
        }

        // The trail is switched off 0.1 s after Start through LifetimeManager.
        LifetimeManager.Instance.DelayedCallback(0.1f, () => ToggleRespawnParticleTrail(false));
    }

    private void FixedUpdate() {
        if(Time.frameCount % 5 == 0) {
            respawnButtonTriggerCount = 0;
        }

        // A respawn starts only after the countdown reaches zero and no checkpoint reset is
        // running. If the shared point has reset objects, the player appears there at once;
        // otherwise it flies back. The coroutine clears playerIsRespawning before its first yield,
        // so it is started only once.
        if(playerIsRespawning && respawnTimer <= 0 && !RespawnComponent.ResettingObjects) {
            if(RespawnSystem.Instance.CurrentRespawnPoint.HasResetObjects) {
                RespawnPlayer();
            } else {
                StartCoroutine(MoveToRespawnRoutine(MoveToRespawnTime));
            }
        } else if(playerIsRespawning) {
            respawnTimer--;
            playerData.Transform.position = deathLocation;
        }
    }

    /// <summary>
    /// The keyboard action respawns at once; the gamepad action needs a second press in the same
    /// counting window.
    /// </summary>
    private void ForcePlayerRespawn(object data) {
        var eventData = (ControlMapping.ActionTriggeredEventArguments)data;
        if(eventData.NewValue == 1.0f && eventData.ActionTriggered.Name == "RespawnPlayer") {
            RespawnPlayer();
        }
        if(eventData.NewValue == 1.0f && eventData.ActionTriggered.Name == "RespawnPlayerGamepad") {
            this.respawnButtonTriggerCount++;
            if(this.respawnButtonTriggerCount >= 2) {
                this.respawnButtonTriggerCount = 0;
                RespawnPlayer();
            }
        }
    }

    /// <summary>
    /// Also the final step of the flight, which calls it once the flight has ended.
    /// </summary>
    public void RespawnPlayer() {
        playerIsRespawning = false;
        respawnTimer = 0;
        LastRespawnTime = Time.time;

        Vector2 playerPos = playerData.Transform.position;
        Vector2 respawnPos = CurrentRespawnPoint.transform.position;

        // Player two is placed one unit left of the point, away from player one's spot.
        if(playerData == PlayerInfo.Instance.PlayerTwoData) {
            respawnPos.x -= 1;
        }

        // If the point lies inside any box collider, the player is raised 3 units; the loop stops
        // at the first hit, so it is raised at most once.
        foreach(var col in boxColliders) {
            if(col.OverlapPoint(respawnPos)) {
                respawnPos.y += 3;
                break;
            }
        }

        transform.position = respawnPos;

        var isMerged = false;

        // If this x is outside camera range and the partner is alive and stuck, the player is put
        // one unit below the partner. It is then launched at -20 (down) instead of +20 and merged
        // with the partner at the end.
        if(DuelPlayerCameraManager.Instance.PointOutOfRange(playerData.Transform.position.x) && !otherPlayer.State.Dead && otherPlayer.State.Stuck) {
            playerData.Transform.position = new Vector3(otherPlayer.Transform.position.x, otherPlayer.Transform.position.y - 1);
            isMerged = true;
        }

        playerData.PhysicsData.CurrentCollider = PlayerPhysicsData.ColliderType.Standard;

        PlayerInfo.Instance.GetPlayerData(gameObject).PhysicsData.SetVelocity(Vector2.up * 20 * (isMerged ? -1 : 1));

        playerData.GameplayData.IsDead = false;
        playerData.MovementData.PlayerInputDisabled = false;

        PlayerRespawned.Broadcast(null);

        SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEventPresets.DoubleTapHighFreq);

        if(isMerged) playerData.MovementData.MergeController.MergeWithTarget(otherPlayer.GameObject.GetComponent<MergeTarget>());
    }

    /// <summary>
    /// Records the death spot, disables the collider and renderer, and starts the countdown.
    /// </summary>
    private void PlayerWasKilled() {
        deathLocation = playerData.Transform.position;

        playerData.PhysicsData.StandardCollider.enabled = false;
        playerData.GraphicsData.Renderer.enabled = false;

        respawnTimer = respawnDelay;
        // If player one dies while player two is already dead, the wait grows by half: 70 + 35 =
        // 105 steps.
        if(PlayerInfo.Instance.GetPlayerData(gameObject) == PlayerInfo.Instance.PlayerOneData && PlayerInfo.Instance.PlayerTwoData.State.Dead) {
            respawnTimer += respawnDelay / 2.0f;
        }

        playerIsRespawning = true;
    }

    private void ToggleRespawnParticleTrail(bool enabled) {
        for(var i = 0; i < respawnTrail.Length; i++) {
            if(enabled) {
                var em = respawnTrail[i].emission;
                em.enabled = true;
                respawnTrail[i].Play();
            } else {
                var em = respawnTrail[i].emission;
                em.enabled = false;
                respawnTrail[i].Stop();
            }
        }
    }

    /// <summary>
    /// Playing MovingToRespawn and clearing the flags come first, so FixedUpdate does not start
    /// this again during the flight.
    /// </summary>
    private IEnumerator MoveToRespawnRoutine(float speedModifier) {
        MovingToRespawn.Broadcast(null);

        playerIsRespawning = false;
        respawnTimer = 0;
        LastRespawnTime = Time.time;

        Vector2 respawnPos = playerData.Transform.position;
        Vector2 newPosition;

        // The target is chosen as in CurrentRespawnPoint, but player two's one-unit left offset
        // applies only at the shared point.
        if(playerData == PlayerInfo.Instance.PlayerOneData && RespawnSystem.Instance.PlayerOneActivated) {
            newPosition = RespawnSystem.Instance.PlayerOneRespawnPoint.transform.position;
        } else if(playerData == PlayerInfo.Instance.PlayerTwoData && RespawnSystem.Instance.PlayerTwoActivated) {
            newPosition = RespawnSystem.Instance.PlayerTwoRespawnPoint.transform.position;
        } else {
            newPosition = RespawnSystem.Instance.CurrentRespawnPoint.transform.position;
            if(playerData == PlayerInfo.Instance.PlayerTwoData) {
                newPosition.x -= 1;
            }
        }

        // Same stuck-partner rule as RespawnPlayer, tested on the target x. RespawnPlayer, called
        // at the end, then computes and sets the position again on its own.
        if(DuelPlayerCameraManager.Instance.PointOutOfRange(newPosition.x) && !otherPlayer.State.Dead && otherPlayer.State.Stuck) {
            var pos = otherPlayer.Transform.position;
            newPosition = new Vector3(pos.x, otherPlayer.Transform.position.y - 1);
        }

        respawnDistanceTrail.position = playerData.Transform.position;

        ToggleRespawnParticleTrail(true);

        var time = 0.0f;
        // With speedModifier 1 the flight lasts 1 s; a modifier of 2 would make it 0.5 s.
        var respawnTime = (1.0f / speedModifier);
        while(time < respawnTime) {
            // InverseLerp turns elapsed time into a 0 to 1 fraction for Mathfx.Coserp between
            // start and target; the detached trail follows each frame.
            playerData.Transform.position = Mathfx.Coserp(respawnPos, newPosition, Mathf.InverseLerp(0, respawnTime, time));
            respawnDistanceTrail.position = playerData.Transform.position;
            time += Time.deltaTime;
            yield return null;
        }

        ToggleRespawnParticleTrail(false);

        // The loop ends before the fraction reaches 1, so the target is set exactly here.
        playerData.Transform.position = newPosition;

        RespawnPlayer();
    }
}
