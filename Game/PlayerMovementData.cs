using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains the 'state' of a player's movement, such as the 'jumping' state or 'hitting ground'
/// </summary>
public class PlayerMovementData
{
    //A refernce to the player data
    private PlayerData playerData;

    //Whether the players input is disabled
    //Whether or not this players movement is locked due to it interacting with a constriction wall

    //The physics data for this player
    public PlayerPhysicsData PhysicsData { get; private set; }

    //Controls merging for this player
    public MergeController MergeController { get; private set; }

    /// <summary>
    /// The component on the player object whose standardMovement.GravityScale is copied into the
    /// rigid body every frame by PhysicsData.Update.
    /// </summary>
    public MovementParameters MovementParameters { get; private set; }

    //The movement events for this player
    public MovementEvents MovementEvents { get; private set; }

    //Controls the actions taken when a player gets stuck in an object
    public StuckController StuckController { get; private set; }

    //Controls the actions taken when a player hits a trampoline (The direction it gets flung, etc)
    public TrampolineController TrampolineController { get; private set; }

    //Controls the pin drop action for water pin-dropping
    public WaterPinDropController WaterPinDropController { get; private set; }

    //Controls the fling action and its respective movement mechanics
    public FlingController FlingController { get; private set; }

    //Controls ground detection for this player
    public GroundDetector GroundDetector { get; private set; }

    //Controls jumping mechanics for this player
    public JumpController JumpController { get; private set; }

    //Applies speed limitation to players
    public SpeedLimiter SpeedLimiter { get; private set; }

    //Controls the walking effects (particles, sounds, etc)
    public WalkingEffectsController WalkingEffectsController { get; private set; }

    //Contains the quicksand state of a player
    public QuicksandState QuicksandState { get; private set; }

    //Whether the player is in a water zone or not
    public WaterzoneState WaterzoneState { get; private set; }

    /// <summary>
    /// Built one axis at a time from separate Horizontal and Vertical actions, so each axis keeps
    /// its last value until that axis's action fires again.
    /// </summary>
    public Vector2 ThumbDirection { get; private set; }
    /// <summary>
    /// Only overwritten when the left stick magnitude is above 0.1, so it keeps the last non-idle
    /// direction after the stick is released.
    /// </summary>
    public Vector2 LastThumbDirection { get; private set; }
    public Vector2 RightThumbDirection { get; private set; }
    public bool PlayerInputDisabled { get; set; }
    public MovementDirection? ConstrictedMovement { get; set; }
    /// <summary>
    /// Changes only when horizontal speed passes 0.5 either way, so a near-stationary player keeps
    /// facing the same way.
    /// </summary>
    public MovementDirection FacingDirection { get; private set; }
    public ControlMapping ControlMapping { get; private set; }
    public InputSourceType CurrentInputSource { get; private set; }
    public bool GravityModifierAllowed { get; set; }
    private DuelPlayerCameraManager cameraManager;



    #region Unity Functions

    /// <summary>
    /// Creates a new movement data with the specified data
    /// </summary>
    /// <param name="data"></param>
    public PlayerMovementData(PlayerData data)
    {
        this.playerData = data;
        GravityModifierAllowed = true;
        CurrentInputSource = InputSourceType.Controller;
        this.MovementParameters = data.GameObject.GetComponent<MovementParameters>();
        // The baseline for ResetGravityScale is captured here, at construction, from the shared
        // MovementParameters component.
        this.originalGravityScale = MovementParameters.standardMovement.GravityScale;

        //Set-up the physics data
        this.PhysicsData = new PlayerPhysicsData(data);
        // Only physics, quicksand, water zone and pin drop objects exist after construction;
        // Initialise must run before Update, which uses controllers created there.
        QuicksandState = new QuicksandState(data);
        this.WaterzoneState = new WaterzoneState(data);

        //Set-up pin dropping
        this.WaterPinDropController = new WaterPinDropController(data);

    }
    private float originalGravityScale;

    /// <summary>
    /// Initialises all resources required for controlling movement
    /// </summary>
    public void Initialise()
    {
        //Set the player to face right
        FacingDirection = MovementDirection.Right;

        //First, initialise physics data
        this.PhysicsData.Initialise();

        //Get a reference to the movement events
        MovementEvents = playerData.GameObject.GetComponent<MovementEvents>();

        //Add the stuck controller
        StuckController = playerData.GameObject.AddComponent<StuckControllerComponent>().StuckController;

        //Add the trampoline controller
        TrampolineController = playerData.GameObject.AddComponent<TrampolineControllerComponent>().TramponlineController;

        //Add the ground detector
        GroundDetector = playerData.GameObject.GetComponent<GroundDetectorComponent>().GroundDetector;

        //Add the control mapping
        ControlMapping = playerData.GameObject.GetComponent<ControlMappingComponent>().ControlMapping;

        //Add the swing controller
        playerData.GameObject.AddComponent<SwingController>();

        //Add the fling controller
        FlingController = new FlingController(playerData);

        //Add the speed limiter
        SpeedLimiter = playerData.GameObject.AddComponent<SpeedLimiterComponent>().SpeedLimiter;

        //Add the command factory
        //We add this 'quite' early so the different 'directional' commands added to this components can be used in all movement components
        playerData.GameObject.AddComponent<CommandFactoryComponent>();

        //Add the jump controller
        JumpController = new JumpController(playerData);

        //Add the merge controller
        MergeController = new MergeController(playerData);

        //Add the walking effects controller
        WalkingEffectsController = new WalkingEffectsController(playerData);

        //Update the input data everytime a new input is triggered
        playerData.GameObject.GetComponent<ControlMappingComponent>().ControlMapping.ActionTriggeredEvent.AddListener(UpdateInputData);

        //Get a camera controller reference
        cameraManager = DuelPlayerCameraManager.Instance;

        //Finally, snap the player down to the ground
        GroundDetector.SnapToGround();
    }

    /// <summary>
    /// Updates all required movement data each frame
    /// </summary>
    public void Update()
    {
        //Check offworld just before we update the values of everything else
        //It doesn't really matter but at least it happens 'before' we update values
        CheckOffWorld();

        //First, update physics movement
        PhysicsData.Update();

        //Update the merge controller
        MergeController.Update();

        //Update the fling controller
        FlingController.Update();

        //Update the walking effects
        WalkingEffectsController.Update();

        //Update the pin dropping controller
        WaterPinDropController.Update();

        //Update the facing direction of the player
        if (PhysicsData.Velocity.x > 0.5f)
        {
            // Velocity.x between -0.5 and 0.5 is a dead zone, e.g. 0.3 leaves FacingDirection
            // unchanged.
            FacingDirection = MovementDirection.Right;
        }
        else if (PhysicsData.Velocity.x < -0.5f)
        {
            FacingDirection = MovementDirection.Left;
        }

        //Periodically log the player position
        if (FileLogger.LoggingActive && Time.frameCount % 60 == 0)
        {
            // Runs on every 60th frame only, about once a second at 60 frames per second.
            FileLogger.Log("position " + playerData.GameObject.name, playerData.Transform.position.ToString());
        }
    }


    #endregion

    /// <summary>
    /// Whether the player is within the specified zone group
    /// </summary>
    public bool InZone(string zoneGroup)
    {
        // Membership is decided entirely by the ZoneManager singleton.
        return ZoneManager.Instance.PlayerInZone(zoneGroup, playerData);
    }

    /// <summary>
    /// Restores the gravity scale to its original value
    /// </summary>
    public void ResetGravityScale()
    {
        // Writes back to the shared parameters, and PhysicsData.Update applies it to the rigid
        // body on the next frame.
        MovementParameters.standardMovement.GravityScale = originalGravityScale;
    }

    /// <summary>
    /// Updates the thumb directions and input source from a triggered action
    /// </summary>
    private void UpdateInputData(object data)
    {
        // Any other argument type makes this cast throw an InvalidCastException.
        ControlMapping.ActionTriggeredEventArguments args = (ControlMapping.ActionTriggeredEventArguments)data;
        // The input source is updated for every action, including ones that do not move either
        // stick.
        CurrentInputSource = args.InputSource;

        //Update the left thumb direction
        Vector2 direction = ThumbDirection;
        // Actions other than Horizontal and Vertical leave the left stick direction as it was.
        if (args.ActionTriggered.Name == "Horizontal")
        {
            direction.x = args.NewValue;
        }
        else if (args.ActionTriggered.Name == "Vertical")
        {
            direction.y = args.NewValue;
        }
        ThumbDirection = direction;

        //Remember the last meaningful direction
        if (ThumbDirection.magnitude > 0.1f)
        {
            // A stick at (0.05, 0.05) has magnitude of about 0.07 and does not replace the
            // remembered direction.
            LastThumbDirection = ThumbDirection;
        }

        //Update the right thumb direction
        direction = RightThumbDirection;
        // The right stick is tracked separately and has no remembered last direction.
        if (args.ActionTriggered.Name == "RightHorizontal")
        {
            direction.x = args.NewValue;
        }
        else if (args.ActionTriggered.Name == "RightVertical")
        {
            direction.y = args.NewValue;
        }
        RightThumbDirection = direction;
    }

    /// <summary>
    /// Kills the player if it has fallen off the world
    /// </summary>
    private void CheckOffWorld()
    {
        // The Dead check stops KillPlayer from being called again on every frame while the body
        // stays below the limit.
        if (!playerData.State.Dead)
        {
            // Anything more than 100 units below the world origin counts as off the world.
            if (playerData.Transform.position.y < -100f)
            {
                playerData.GameplayData.KillPlayer();
            }
        }
    }

    /// <summary>
    /// Denotes a horizontal movement direction
    /// </summary>
    public enum MovementDirection
    {
        Left,
        Right
    }
}
