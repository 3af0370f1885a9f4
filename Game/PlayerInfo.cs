using UnityEngine;

/// <summary>
/// This class stores information and provides helper methods for the players in this scene, and provides
/// easy access too each of the player data wrapper objects. 
/// 
/// We are trying to move away from using tags to identify which player an object relates too, this will
/// wrap all the important references and allow identifying which player an object relates too a lot easier
/// </summary>
public class PlayerInfo
{
    public static readonly string PLAYER_ONE_NAME = "PlayerOne";
    public static readonly string PLAYER_TWO_NAME = "PlayerTwo";

    private PlayerData playerOneData;
    private PlayerData playerTwoData;
    private PlayerMergeData mergeData;
    private SlingshotController slingshotController;
    private float playerDistance;                       //Distance between the players
    private int jellyReferencePointLayerMask;           //Layers for jelly hug ugly reference points, game objects should be tagged with a unique layer unless
                                                        //they wish to hug both players jelly sprite

    private bool reenablePlayerCollisions;
    private Coroutine playerCollisionRoutine;

    /// <summary>
    /// Players are found once, by name, when this service is created. Their per-player data is
    /// built here, but Start must run before it is initialised.
    /// </summary>
    public PlayerInfo()
    {
        var playerOneObject = FindPlayerGameObject(PLAYER_ONE_NAME);
        var playerTwoObject = FindPlayerGameObject(PLAYER_TWO_NAME);

        playerOneData = new PlayerData(playerOneObject);
        playerTwoData = new PlayerData(playerTwoObject);
        this.Players = new PlayerData[] { playerOneData, playerTwoData };

        this.MergedWaterController = new MergedWaterController(this);
    }

    #region Propteries
    /// <summary>
    /// Resolved from LifetimeManager's scene scope on every access.
    /// </summary>
    public static PlayerInfo Instance { get { return LifetimeManager.Instance.GetService<PlayerInfo>(LifetimeManager.Scope.Scene); } }
    /// <summary>
    /// Checks only for player one's name.
    /// </summary>
    public static bool PlayerScene { get { return GameObject.Find(PLAYER_ONE_NAME) != null; } }  //Return true if this a scene with a player in it

    public PlayerData PlayerOneData { get { return playerOneData; } }
    public PlayerData PlayerTwoData { get { return playerTwoData; } }
    public PlayerData[] Players { get; private set; }
    public bool PlayersMerged { get { return MergeData.PlayersCurrentlyMerged; } }
    public float PlayerDistance { get { return playerDistance; } }
    /// <summary>
    /// Angle in radians from player one to player two, between -π and π. If player two is directly
    /// above, the result is π/2.
    /// </summary>
    public float PlayerAngle { get { Vector3 vector = PlayerTwoData.Transform.position; return Mathf.Atan2(vector.y - PlayerOneData.Transform.position.y, PlayerTwoData.Transform.position.x - PlayerOneData.Transform.position.x); } }

    //Average of player one & two velocity
    public Vector2 PlayerVelocity 
    { 
        // Velocities of (4,0) and (0,2) give (2,1).
        get { return (playerOneData.PhysicsData.Velocity + playerTwoData.PhysicsData.Velocity) / 2f; } 
    }

    /// <summary>
    /// Center point between both players
    /// </summary>
    public Vector3 PlayerCenterPoint
    {
        get { return (PlayerOneData.Transform.position + PlayerTwoData.Transform.position) / 2f; }
    }

    /// <summary>
    /// Get a layer mask containing the layers for both players' jelly reference objects, so that extra objects can use a raycast
    /// or call a Physics.Overlap method to determine which player's jelly sprite they should hug based on the vertex collection
    /// returned for each player jelly sprite
    /// </summary>
    public int JellyReferencePointLayerMask
    {
        get
        {
            // Zero means not yet computed. The settings come from the PlayerInfoComponent on
            // Camera.main. Layers 8 and 9 give 256 | 512 = 768.
            if (jellyReferencePointLayerMask == 0)
            {
                //Not great, but we can only have one player info and can retreive the settings from there
                var playerSettings = Camera.main.GetComponent<PlayerInfoComponent>();

                jellyReferencePointLayerMask = 1 << LayerMask.NameToLayer(playerSettings.JellyReferencePointLayerPlayerOne);
                jellyReferencePointLayerMask |= 1 << LayerMask.NameToLayer(playerSettings.JellyReferencePointLayerPlayerTwo);
            }

            return jellyReferencePointLayerMask;
        }
    }

    public PlayerMergeData MergeData
    {
        get
        {
            // Built on first access, with player one's merge controller first.
            if (mergeData == null)
                mergeData = new PlayerMergeData(new MergeController[]{ PlayerOneData.MovementData.MergeController, PlayerTwoData.MovementData.MergeController });

            return mergeData;
        }
    }

    /// <summary>
    /// Enable/disable collisions between players, used for a short time after the players are merged
    /// and for slingshot gimmicks
    /// </summary>
    public bool PlayerCollisionsDisabled
    {
        // This is the project-wide Physics2D matrix for the "PlayerOne" and "PlayerTwo" layers, so
        // it affects every object on them.
        get { return Physics2D.GetIgnoreLayerCollision(LayerMask.NameToLayer("PlayerOne"), LayerMask.NameToLayer("PlayerTwo")); }
        set { Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerOne"), LayerMask.NameToLayer("PlayerTwo"), value); }
    }

    /// <summary>
    /// Returns true if the players are currently overlaping eachother
    /// </summary>
    public bool PlayersOverlapping
    {
        // Compares axis-aligned bounds, so it can report an overlap when the collider shapes
        // themselves do not touch.
        get { return PlayerOneData.PhysicsData.StandardCollider.bounds.Intersects(PlayerTwoData.PhysicsData.StandardCollider.bounds); }
    }

    public SlingshotController SlingshotController
    {
        get
        {
            if (slingshotController == null)
                slingshotController = new SlingshotController();

            return slingshotController;
        }
    }

    public MergedWaterController MergedWaterController { get; private set; }
    #endregion

    public void Start()
    {
        playerOneData.Initialise();
        playerTwoData.Initialise();
    }

    public void Update()
    {
        // Measured before the players update this frame.
        playerDistance = Vector2.Distance(playerOneData.Transform.position, playerTwoData.Transform.position);

        playerOneData.Update();
        playerTwoData.Update();

        MergedWaterController.Update();

        //Re-enable collisions
        if(reenablePlayerCollisions && PlayersOverlapping == false)
        {
            // Collisions return only after the delay has ended and the players no longer overlap,
            // so they are never switched back on while inside each other.
            reenablePlayerCollisions = false;
            PlayerCollisionsDisabled = false;
        }
    }

    public void LateUpdate()
    {
        playerOneData.LateUpdate();
        playerTwoData.LateUpdate();
    }
    
    public void FixedUpdate()
    {
        // The slingshot is stepped only at the physics rate.
        SlingshotController.FixedUpdate();
    }

    #region Player Data Methods
    /// <summary>
    /// Get data related to the other player
    /// </summary>
    public PlayerData GetOtherPlayerData(PlayerData info)
    {
        // Any value other than player one, including null, returns player one.
        return info == playerOneData ? playerTwoData : playerOneData;
    }

    /// <summary>
    /// Get PlayerData related to the player that owns this game object, or null if there player could not be found
    /// </summary>
    public PlayerData GetPlayerData(GameObject gameObject)
    {
        // Compares by reference. Returns null when the object is neither player.
        if (playerOneData.GameObject == gameObject)
            return playerOneData;

        if (PlayerTwoData.GameObject == gameObject)
            return playerTwoData;

        return null;
    }

    public PlayerData GetPlayerDataInParents(GameObject gameObject)
    {
        // The object itself is checked first, then its parents upward. The nearest match wins.
        var returnValue = GetPlayerData(gameObject);

        //Walk up through the parent transforms and retrieve player data
        for (var wrapper = gameObject.transform.parent; returnValue == null && wrapper != null; wrapper = wrapper.parent)
            returnValue = GetPlayerData(wrapper.gameObject);

        return returnValue;
    }

    /// <summary>
    /// Is this game object a player
    /// </summary>
    public bool IsPlayerGameObject(GameObject gameobject)
    {
        return PlayerOneData.GameObject == gameobject || PlayerTwoData.GameObject == gameobject;
    }

    public void TogglePlayerReceiveInput(bool enabled)
    {
        var playerOneMovement = PlayerOneData.MovementData;
        var playerTwoMovement = PlayerTwoData.MovementData;

        bool disableInput = !enabled;
        // Both players' input flags are set together.
        playerOneMovement.PlayerInputDisabled =
        playerTwoMovement.PlayerInputDisabled = disableInput;
    }
    #endregion

    private GameObject FindPlayerGameObject(string name)
    {
        var player = GameObject.Find(name);

        //2nd method used to find player
        if (player == null)
        {
            var movementParameters = GameObject.FindObjectsOfType<MovementParameters>();
            // Fallback by position in the found array: the first entry goes to player one, the
            // second to player two. Any name other than the two constants throws.
            if (name == PLAYER_ONE_NAME && movementParameters.Length > 0)
                player = movementParameters[0].gameObject;

            else if (name == PLAYER_TWO_NAME && movementParameters.Length > 1)
                player = movementParameters[1].gameObject;

            else if (name == PLAYER_ONE_NAME || name == PLAYER_TWO_NAME)
            {
                Debug.LogError("Could not find player objects, make sure both players are present and are named '" + PLAYER_ONE_NAME + "' and '" + PLAYER_TWO_NAME + "'");
                // The caller receives null here.
                return null;         //Early out if trying to find a player but no player is present
            }
            else
                throw new System.ArgumentException("Invalid name, must be PLAYER_ONE_NAME or PLAYER_TWO_NAME");

            //If we are using this method print an error, as sometimes this method *does not* work
            Debug.LogError("Could not find players using names, was able to find players using their recognised components but for both players should be named '" + PLAYER_ONE_NAME + "' and '" + PLAYER_TWO_NAME + "'");
        }

        return player;
    }

    #region Helper Methods
    /// <summary>
    /// With x=5 and players at 2 and 9, the result is min(3,4)=3.
    /// </summary>
    public float MinPlayerXDistancePoint(float x)
    {
        return Mathf.Min(Mathf.Abs(x - playerOneData.Transform.position.x), Mathf.Abs(x - playerTwoData.Transform.position.x));
    }

    public float MinPlayerYDistancePoint(float y)
    {
        return Mathf.Min(Mathf.Abs(y - playerOneData.Transform.position.y), Mathf.Abs(y - playerTwoData.Transform.position.y));
    }

    /// <summary>
    /// Temporarily disable collisions between players
    /// </summary>
    public void TemporarilyDisablePlayerCollisions(float disableTime)
    {
        // The pending re-enable is cleared and any running timer is stopped, so an earlier call
        // cannot switch collisions back on early.
        reenablePlayerCollisions = false;
        PlayerCollisionsDisabled = true;

        if (playerCollisionRoutine != null)
            LifetimeManager.Instance.StopCoroutine(playerCollisionRoutine);

        // After disableTime, Update still waits for the players to separate before re-enabling
        // collisions.
        playerCollisionRoutine = LifetimeManager.Instance.DelayedCallback(disableTime, () =>
        {
            reenablePlayerCollisions = true;
            playerCollisionRoutine = null;
        });
    }
    #endregion
}
