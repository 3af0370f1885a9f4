using UnityEngine;


/// <summary>
/// Wraps the player's Rigidbody2D and two colliders; velocity and force changes made through this
/// class are dropped while StopForces is set.
/// </summary>
public class PlayerPhysicsData
{
    private const string STANDARD_FORCE = "force";
    private const string IMPULSE_FORCE = "impulse";
    private const string SET_VELOCITY_FORCE = "absolute";

    private ForcesDebugManager forceDebugManager;
    private PlayerData playerData;

    /// <summary>
    /// The colliders and CollisionHandler stay null until Initialise runs.
    /// </summary>
    public PlayerPhysicsData(PlayerData playerData)
    {
        this.playerData = playerData;
        this.RigidBody = playerData.GameObject.GetComponent<Rigidbody2D>();
        this.Transform = playerData.GameObject.transform;
    }

    /// <summary>
    /// Gets the transform of the player
    /// </summary>
    public Transform Transform { get; private set; }

    /// <summary>
    /// Gets the rigid body of the player
    /// </summary>
    public Rigidbody2D RigidBody { get; private set; }

    /// <summary>
    /// Gets the current velocity of the player
    /// </summary>
    public Vector2 Velocity { get { return RigidBody.velocity; } }

    /// <summary>
    /// Gets the current gravity force affecting the player
    /// </summary>
    public Vector2 Gravity { get { return RigidBody.gravityScale * Physics2D.gravity; } }

    /// <summary>
    /// Gets the collision handling for this player
    /// </summary>
    public CollisionHandler CollisionHandler { get; private set; }

    /// <summary>
    /// Gets the standard collider on the player
    /// </summary>
    public Collider2D StandardCollider { get; private set; }

    /// <summary>
    /// Gets the trampoline collider for the player
    /// </summary>
    public Collider2D TrampolineCollider { get; private set; }

    /// <summary>
    /// Gets or sets the active collider on the player
    /// </summary>
    public ColliderType CurrentCollider
    {
        get
        {
            // Reports Trampoline whenever the standard collider is disabled, even if the
            // trampoline collider is disabled as well.
            return StandardCollider.enabled ? ColliderType.Standard : ColliderType.Trampoline;
        }
        set
        {
            // The setter always leaves exactly one of the two colliders enabled.
            if (value == ColliderType.Standard)
            {
                StandardCollider.enabled = true;
                TrampolineCollider.enabled = false;
            }
            else
            {
                StandardCollider.enabled = false;
                TrampolineCollider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Gets or sets whether velocity and force changes are ignored
    /// </summary>
    public bool StopForces { get; set; }

    /// <summary>
    /// Gets or sets whether the player position is locked
    /// </summary>
    public bool PositionLocked
    {
        get
        {
            // Reads as locked only for FreezeAll; any other combination of constraints reads as
            // unlocked.
            return RigidBody.constraints == RigidbodyConstraints2D.FreezeAll;
        }
        set
        {
            // Unlocking sets FreezeRotation, so rotation stays frozen and any other constraints
            // are replaced.
            RigidBody.constraints = value ? RigidbodyConstraints2D.FreezeAll : RigidbodyConstraints2D.FreezeRotation;
        }
    }

    /// <summary>
    /// Initialises the physics data
    /// </summary>
    public void Initialise()
    {
        //Add collision handling
        this.CollisionHandler = playerData.GameObject.AddComponent<CollisionHandlerComponent>().CollisionHandler;

        //Add the forces debug manager to track force application
        this.forceDebugManager = playerData.GameObject.AddComponent<ForcesDebugManager>();

        //Get a reference to the player's colliders
        StandardCollider = playerData.GameObject.GetComponent<CircleCollider2D>();
        // The first CircleCollider2D is taken as the standard collider and the first BoxCollider2D
        // as the trampoline collider.
        TrampolineCollider = playerData.GameObject.GetComponent<BoxCollider2D>();

        //Disable the trampoline collider
        TrampolineCollider.enabled = false;
    }

    /// <summary>
    /// Updates the physics data each frame
    /// </summary>
    public void Update()
    {
        //Update the gravity value on the physics player
        RigidBody.gravityScale = playerData.MovementData.MovementParameters.standardMovement.GravityScale;
    }

    /// <summary>
    /// Adjusts the player position by the specified amount
    /// </summary>
    public void MovePosition(Vector2 delta)
    {
        // Moves the transform directly, bypassing the rigid body, and is not blocked by
        // StopForces.
        Transform.position += (Vector3)(delta);
    }


    public void MoveRigidBody(Vector2 newPosition)
    {
        // Takes an absolute position that the physics step moves toward, and is not blocked by
        // StopForces.
        RigidBody.MovePosition(newPosition);
    }

    /// <summary>
    /// Applies a new velocity to the player
    /// </summary>
    public void SetVelocity(Vector2 velocity)
    {
        // While StopForces is set the call is silently dropped, with no queueing.
        if (!StopForces)
        {
            RigidBody.velocity = velocity;
        }
    }

    /// <summary>
    /// Applies a new force to the player
    /// </summary>
    public void AddForce(Vector2 force)
    {
        if (!StopForces)
        {
            RigidBody.AddForce(force);
        }
    }

    /// <summary>
    /// Adds a new froce to the player
    /// </summary>
    /// <param name="force"></param>
    public void AddForce(Vector2 force, ForceMode2D mode)
    {
        if (!StopForces)
        {
            RigidBody.AddForce(force, mode);
        }
    }

    /// <summary>
    /// Sets the vertical velocity of the player
    /// </summary>
    /// <param name="velocity"></param>
    public void SetVerticalVelocity(float velocity)
    {
        if (!StopForces)
        {
            // Only the y component is replaced and the current x is kept.
            Vector2 vel = RigidBody.velocity;
            vel.y = velocity;

            SetVelocity(vel);
        }
    }

    /// <summary>
    /// Sets the horizontal velocity of the player
    /// </summary>
    /// <param name="velocity"></param>
    public void SetHorizontalVelocity(float velocity)
    {
        if (!StopForces)
        {
            // Only the x component is replaced and the current y is kept.
            Vector2 vel = RigidBody.velocity;
            vel.x = velocity;

            SetVelocity(vel);
        }
    }

    /// <summary>
    /// Denotes the player colliders
    /// </summary>
    public enum ColliderType
    {
        /// <summary>
        /// The standard movement collider
        /// </summary>
        Standard,

        /// <summary>
        /// The collider used on trampolines (Squashed)
        /// </summary>
        Trampoline
    }
}
