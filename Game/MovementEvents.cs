/*
 * Gathers a player's movement-related events into one set of broadcasters so other code can
 * subscribe in one place. Start subscribes to the player's collision handler, trampoline, stuck,
 * water pin drop, merge and slingshot sources and to each switch in the scene, relaying each as a
 * broadcast; Update detects landings by comparing air state between frames. Some events are
 * throttled by flags that a delayed callback resets after 0.2 seconds.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/movement-events")]
public class MovementEvents : MonoBehaviour {
    /// <summary>
    /// Readonly, so listeners can rely on the same broadcaster instances for the component's
    /// lifetime.
    /// </summary>
    public readonly EventBroadcaster PlayerCollideEnter = new EventBroadcaster();
    public readonly EventBroadcaster PlayerCollideExit = new EventBroadcaster();
    public readonly EventBroadcaster PlayerJumped = new EventBroadcaster();
    public readonly EventBroadcaster PlayerWaterJump = new EventBroadcaster();
    public readonly EventBroadcaster PlayerFlinged = new EventBroadcaster();
    public readonly EventBroadcaster PlayerSwinged = new EventBroadcaster();
    public readonly EventBroadcaster TrampolineBounce = new EventBroadcaster();
    public readonly EventBroadcaster TrampolinedUpon = new EventBroadcaster();
    public readonly EventBroadcaster Slingshot = new EventBroadcaster();
    public readonly EventBroadcaster FallThroughPlatform = new EventBroadcaster();
    public readonly EventBroadcaster HitSwitch = new EventBroadcaster();
    public readonly EventBroadcaster PlayerLands = new EventBroadcaster();
    public readonly EventBroadcaster HitStickyWall = new EventBroadcaster();
    public readonly EventBroadcaster FlattenTrampoline = new EventBroadcaster();
    public readonly EventBroadcaster UnFlattenTrampoline = new EventBroadcaster();
    public readonly EventBroadcaster PlayersMerged = new EventBroadcaster();
    public readonly EventBroadcaster PlayersUnMerged = new EventBroadcaster();
    public readonly EventBroadcaster WaterPinActivated = new EventBroadcaster();
    public readonly EventBroadcaster WaterPinDeactivated = new EventBroadcaster();
    private PlayerData playerData;
    /// <summary>
    /// Throttle flags: cleared when an event fires and set again 0.2 seconds later through
    /// LifetimeManager.
    /// </summary>
    private bool canFireTrampolineEvent = true;
    private bool canFireFallThroughPlatform = true;
    private bool lastInAir = false;
    private float lastFallPlatformFireTime;

    /// <summary>
    /// Picks the water jump broadcast instead of the normal one when the player is in water, so
    /// only one of the two fires per jump.
    /// </summary>
    public void TriggerPlayerJumped() {
        if (playerData.State.InWater) {
            PlayerWaterJump.Broadcast();
        } else {
            PlayerJumped.Broadcast();
        }
    }

    public void TriggerPlayerFlinged() {
        PlayerFlinged.Broadcast();
    }

    public void TriggerPlayerSwing() {
        PlayerSwinged.Broadcast();
    }

    /// <summary>
    /// At most one FallThroughPlatform broadcast per 0.2 seconds; calls in between are dropped, not
    /// queued.
    /// </summary>
    public void TriggerPlayerFallThroughtPlatform() {
        if (canFireFallThroughPlatform) {
            canFireFallThroughPlatform = false;
            FallThroughPlatform.Broadcast();
            LifetimeManager.Instance.DelayedCallback(0.2f, () => canFireFallThroughPlatform = true);
        }
    }

    /// <summary>
    /// Every subscription here dereferences PlayerInfo, this player's data and its movement
    /// controllers, so they must exist by the time Start runs.
    /// </summary>
    private void Start() {
        playerData = PlayerInfo.Instance.GetPlayerData(gameObject);
        playerData.PhysicsData.CollisionHandler.CollisionEnteredEvent.AddListener(PlayerCollideEnterListener);
        playerData.PhysicsData.CollisionHandler.CollisionExitEvent.AddListener(PlayerCollideExitListener);
        playerData.MovementData.TrampolineController.TrampolineForceApplied.AddListener(PlayerTrampolineListener);
        PlayerInfo.Instance.SlingshotController.PlayersSlingshot.AddListener(PlayerSlingshotListener);
        playerData.MovementData.StuckController.PlayerStuck.AddListener(() => HitStickyWall.Broadcast());
        PlayerInfo.Instance.MergeData.PlayersMerged.AddListener(() => PlayersMerged.Broadcast());
        PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() => PlayersUnMerged.Broadcast());
        playerData.MovementData.TrampolineController.TrampolineActivated.AddListener(() => FlattenTrampoline.Broadcast());
        playerData.MovementData.TrampolineController.TrampolineDeactivated.AddListener(() => UnFlattenTrampoline.Broadcast());
        playerData.MovementData.WaterPinDropController.PinDropActivated.AddListener(() => WaterPinActivated.Broadcast());
        playerData.MovementData.WaterPinDropController.PinDropDeactivated.AddListener(() => WaterPinDeactivated.Broadcast());

        lastInAir = playerData.State.InAir;

        // Only switches present when Start runs are subscribed; switches created later are not.
        foreach (SwitchesComponent button in FindObjectsOfType<SwitchesComponent>()) {
            button.SwitchOnEnter.AddListener(PlayerHitSwitchListener);
        }
    }

    private void Update() {
        // Fires once, on the frame the player goes from in the air last frame to on the ground
        // now, passing the current velocity.
        if (lastInAir && playerData.State.OnGround && PlayerLands != null) {
            PlayerLands.Broadcast(new VelocityEventArguments(playerData.PhysicsData.Velocity));
        }

        lastInAir = playerData.State.InAir;
    }

    private void PlayerCollideEnterListener(object data) {
        PlayerCollideEnter.Broadcast(data);
    }

    private void PlayerCollideExitListener(object data) {
        PlayerCollideExit.Broadcast(data);
    }

    /// <summary>
    /// Throttled like the fall-through event; each accepted bounce also fires TrampolinedUpon on
    /// the other player's MovementEvents.
    /// </summary>
    private void PlayerTrampolineListener() {
        if (canFireTrampolineEvent) {
            canFireTrampolineEvent = false;
            LifetimeManager.Instance.DelayedCallback(0.2f, () => canFireTrampolineEvent = true);
            TrampolineBounce.Broadcast();
            PlayerInfo.Instance.GetOtherPlayerData(playerData).MovementData.MovementEvents.TriggerTrampolineUpon();
        }
    }

    /// <summary>
    /// Private, yet callable on the other player's instance from PlayerTrampolineListener because
    /// C# access is checked per class, not per object.
    /// </summary>
    private void TriggerTrampolineUpon() {
        TrampolinedUpon.Broadcast();
    }

    private void PlayerSlingshotListener() {
        Slingshot.Broadcast();
    }

    private void PlayerHitSwitchListener() {
        HitSwitch.Broadcast();
    }
}
