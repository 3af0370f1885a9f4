/*
 * Runs a stuck player's fling. Aiming is a flag set by AimFling and cleared by CancelAiming,
 * pausing, death or FireFling. Firing inside the stuck cooldown does nothing; otherwise the player
 * is unstuck and gets either a swing impulse perpendicular to the line between the players, when
 * merged to a stuck partner, or a standard impulse along the aim. With keyboard input, Update must
 * run each frame so the aim direction and the time it changed are recorded for
 * GetCurrentFlingForce.
 */
using UnityEngine;

public class FlingController {
    private PlayerData playerData;
    private PlayerData otherPlayer;
    private StandardMovementParameters paramters;
    private SwingParameters swingParameters;

    private Vector2 aimDirection;
    private Vector2 prevAimDirection;
    private float aimDirectionUpdateTime;

    /// <summary>
    /// Window in which a keyboard aim that has just changed still fires the previous direction.
    /// </summary>
    private const float AIM_DIRECTION_UPDATE_TIME = 0.1f;
    public readonly EventBroadcaster PlayerFlung = new EventBroadcaster();

    private float lastStuckTime;

    public FlingController(PlayerData playerData) {
        this.playerData = playerData;
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(playerData);
        paramters = playerData.MovementData.MovementParameters.standardMovement;
        swingParameters = playerData.MovementData.MovementParameters.swing;

        // A killed player's aim is cancelled so the aiming state does not outlive death.
        playerData.GameplayData.PlayerKilled.AddListener(()=> {
            FlingAiming = false;
        });
    }

    public bool FlingAiming {get; private set;}

    /// <summary>
    /// While merged, stick x is mapped from [-1, 1] to [0, 1] with the partner's side as positive,
    /// e.g. x 0.5 toward the partner gives 0.75 and away gives 0.25; otherwise it is the stick
    /// magnitude clamped to at most 1.
    /// </summary>
    public float CurrentPowerRatio {
        get {
            if(playerData.State.MergedToOtherPlayer) {
                return Mathf.InverseLerp(-1, 1, playerData.MovementData.ThumbDirection.x * (PositiveFlingDirection ? 1 : -1));
            }

            return Mathf.Clamp01(playerData.MovementData.LastThumbDirection.magnitude);

        }
    }

    public bool PositiveFlingDirection {
        // True when this player is to the left of the other player.
        get { return playerData.Transform.position.x < otherPlayer.Transform.position.x; }
    }

    public bool IsSwingFling {
        get {
            return playerData.State.MergedToOtherPlayer && otherPlayer.State.Stuck;
        }
    }

    public Vector2 GetCurrentFlingForce(bool immediate = false) {
        if(playerData.MovementData.CurrentInputSource == InputSourceType.Keyboard) {

            if(immediate) {
                // aimDirection is normalized in Update, so a keyboard fling gets full force, or
                // zero before any aim direction has been recorded.
                return aimDirection * paramters.FlingForce;
            }
            // Keyboard: a direction that changed less than 0.1 s ago is replaced by the previous one.
            // immediate skips this.
            return (Time.time - aimDirectionUpdateTime < AIM_DIRECTION_UPDATE_TIME ? prevAimDirection : aimDirection) * paramters.FlingForce;
        }

        else {
            Vector2 aimDir = playerData.MovementData.LastThumbDirection;
            // A nearly centred stick (below 0.1) fires straight down; otherwise the raw stick
            // vector is used, so partial deflection gives a weaker fling.
            if(aimDir.magnitude < 0.1f) {
                aimDir = Vector2.down;
            }
            return aimDir * paramters.FlingForce;
        }
    }

    public void Update() {
        if(PauseControl.Instance.IsPaused && FlingAiming) {
            CancelAiming();
        }

        // Aim direction is only tracked for keyboard input. The change time feeds the 0.1 s rule in
        // GetCurrentFlingForce.
        if(playerData.MovementData.CurrentInputSource == InputSourceType.Keyboard && FlingAiming) {
            
            Vector2 aimDir = playerData.MovementData.LastThumbDirection.normalized;
            // The time is recorded only on a change, and prevAimDirection keeps the direction from
            // before it.
            if(aimDir != aimDirection) {
                prevAimDirection = aimDirection;
                aimDirection = aimDir;
                aimDirectionUpdateTime = Time.time;
            }
        }
    }

    public void AimFling() {
        FlingAiming = true;
    }

    public void CancelAiming() {
        FlingAiming = false;
    }

    public void FireFling() {
        FlingAiming = false;
        // The aim flag is already cleared, so a fling fired during the cooldown is dropped, not
        // delayed. Example: with a 0.3 s cooldown, firing 0.2 s after sticking does nothing.
        if(Time.realtimeSinceStartup - playerData.MovementData.StuckController.LastStuckTime < playerData.MovementData.MovementParameters.standardMovement.StuckFlingCooldown) {
            return;
        }

        // IsSwingFling below checks the partner's stuck state, not this player's, so unsticking
        // first does not change the branch.
        playerData.MovementData.StuckController.UnStickPlayer();

        if(IsSwingFling) {
            ApplySwingFlingForce();
            playerData.MovementData.MovementEvents.TriggerPlayerSwing();
        }

        else {
            ApplyStandardFlingForce();
            playerData.MovementData.MovementEvents.TriggerPlayerFlinged();
        }
        PlayerFlung.Broadcast();

        SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEventPresets.SingleTapHighFreq);

        if(FileLogger.LoggingActive) {
            FileLogger.Log("fling", playerData.GameObject.name + ":" + playerData.Transform.position.ToString());
        }
    }

    public bool SwingDirectionCollidesSurface(Vector2 direction) {
        var lastStuckSurface = playerData.MovementData.StuckController.StuckSurface;
        Collider2D stuckCollider = lastStuckSurface.GetComponent<Collider2D>();
        // This is the check to see if the direction we are going to fling collides with the original surface we used to get unstuck
        bool collidesToClose = stuckCollider.OverlapPoint((Vector2)PlayerInfo.Instance.PlayerCenterPoint + (direction.normalized * 2f));

        // Probes at 2 and then 5 units along the direction from the players' centre point; a hit
        // by either one inside the stuck surface's collider counts as a collision.
        if (collidesToClose) {
            return true;
        }
        return stuckCollider.OverlapPoint((Vector2)PlayerInfo.Instance.PlayerCenterPoint + (direction.normalized * 5f));
    }

    void ApplyStandardFlingForce() {
        playerData.PhysicsData.AddForce(GetCurrentFlingForce(), ForceMode2D.Impulse);
    }

    void ApplySwingFlingForce() {
        Vector2 playerDirection = (otherPlayer.Transform.position - playerData.Transform.position);
        // The line toward the partner rotated 90 degrees counterclockwise and normalized, so the
        // strength alone sets the size of the impulse.
        Vector2 normalVector = new Vector2(-playerDirection.y, playerDirection.x).normalized;

        if(SwingDirectionCollidesSurface(normalVector)) {
            // If we want to swing to the other side, flip our vector 180 and move in the direction we did the unstick fling
            normalVector *= -1f;
        }

        playerData.PhysicsData.AddForce(normalVector * swingParameters.FlingSwingStrength, ForceMode2D.Impulse);

        // For FlingSwingMovementConstrictedTime after the swing, stick input toward one side is
        // zeroed by the move and swing commands: left when this player is left of the partner,
        // otherwise right.
        playerData.MovementData.ConstrictedMovement = PositiveFlingDirection ? PlayerMovementData.MovementDirection.Left : PlayerMovementData.MovementDirection.Right;
        LifetimeManager.Instance.DelayedCallback(swingParameters.FlingSwingMovementConstrictedTime,()=>
            {
                playerData.MovementData.ConstrictedMovement = null;
            });
    }
}
