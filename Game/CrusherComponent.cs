/*
 * Moves a crusher between an origin and a crush target while active, and kills players it hits on
 * the way down. FixedUpdate eases the transform toward the current target with a speed that ramps
 * up with the time since movementStartTime. Reaching the target, or being pressed against a
 * platform, starts a pause-aware wait on LifetimeManager. When the wait ends, the target swaps and
 * an event is broadcast. Collisions with movable platforms reverse or stall it, and the velocity
 * measured each step is pushed onto touching players.
 */
using System.Collections;
using DaltaFen.Helper;
using UnityEngine;

[LinkedDocumentation("https://docs.example/crusher")]
public class CrusherComponent : ToggledObject {

    /// <summary>
    /// Set only to origin or crushTarget, which the equality checks in FixedUpdate,
    /// WaitAtDestination and the collision handlers rely on.
    /// </summary>
    private Vector2 target;
    [SerializeField]
    [Tooltip("Time that the object waits at its destination")]
    private float timeToWaitAtDestination = 2.0f;
    [SerializeField]
    [Tooltip("Time that the object waits at its origin")]
    private float timeToWaitAtOrigin = 2.0f;
    [SerializeField]
    [Tooltip("Time it takes the crusher to extend to its furthest points")]
    private float crushTime = 0.15f;
    [SerializeField]
    [Tooltip("Time it takes the crusher to retract to its starting point")]
    private float retractTime = 1.0f;
    [SerializeField]
    private Vector2 origin;
    public Vector2 Origin {
        get {
            return origin;
        }
        set {
            origin = value;
        }
    }
    [SerializeField]
    [Tooltip("The position the crusher will crush")]
    private Vector2 crushTarget;
    public Vector2 CrushTarget {
        get {
            return crushTarget;
        }
        set {
            crushTarget = value;
        }
    }
    [SerializeField]
    private bool startAtTarget;
    private BoxCollider2D crusherBoxCollider;
    [SerializeField]
    [Tooltip("Whether the death particles should match the colour of the player")]
    private bool particlesMatchPlayerColour = true;
    [SerializeField]
    [Tooltip("The distance from the ground the crusher will kill the player")]
    private float crushDistance = 1.0f;

    /// <summary>
    /// CrusherAtTarget fires on arriving at the crush target, CrusherReset when the wait there
    /// ends, and CrusherStartedDropping when the wait at the origin ends.
    /// </summary>
    public readonly EventBroadcaster CrusherAtTarget = new EventBroadcaster();
    public readonly EventBroadcaster CrusherStartedDropping = new EventBroadcaster();
    public readonly EventBroadcaster CrusherReset = new EventBroadcaster();

    public bool StartAtTarget {
        get {
            return startAtTarget;
        }
    }

    [SerializeField]
    [Tooltip("Death particles to spawn when the player dies")]
    private GameObject deathParticles;

    private bool isWaitingAtDestination;
    /// <summary>
    /// Runs on LifetimeManager rather than on this object, so OnCollisionEnter2D stops it there
    /// explicitly.
    /// </summary>
    private Coroutine waitCoroutine;
    private float movementStartTime;
    private Vector2 velocity;

    private Vector2 prevPosition;

    private EnumDirection direction;

    private PauseControl pauseControl;

    private void Start() {
        movementStartTime = 0;
        pauseControl = PauseControl.Instance;
        // The placed position becomes whichever end the crusher starts at; the other end comes
        // from the serialized field.
        if (StartAtTarget) {
            crushTarget = transform.position;
        } else {
            origin = transform.position;
        }

        //turns startAtTarget into targets
        if (StartAtTarget) {
            target = crushTarget;
        } else {
            target = origin;
        }

        //sets the direction the crusher moves depending on the target
        if ((int)crushTarget.x > (int)origin.x) {
            direction = EnumDirection.Right;
        } else if ((int)crushTarget.x < (int)origin.x) {
            direction = EnumDirection.Left;
        } else if ((int)crushTarget.y > (int)origin.y) {
            direction = EnumDirection.Up;
        } else if ((int)crushTarget.y < (int)origin.y) {
            direction = EnumDirection.Down;
        }

        crusherBoxCollider = GetComponent<BoxCollider2D>();
    }

    private bool colliding;

    private void FixedUpdate() {
        prevPosition = transform.position;
        if (IsActive) {
            //starts next movement cycle
            if (Vector2.Distance(transform.position, target) < 0.5 || colliding) {
                //crusher hits the targer
                if (!isWaitingAtDestination) {
                    waitCoroutine = LifetimeManager.Instance.StartCoroutine(WaitAtDestination());
                }
            }

            //this if statement and acceleration matches in the else if based on  if its retracting or not
            if (target == crushTarget) {
                // Speed r(0.2r - 0.005) is used as a Lerp fraction each step, e.g. r = 1 gives
                // 0.195 of the remaining distance. Below r = 0.025 it is negative and Lerp clamps
                // it to zero. From about r = 2.25 it reaches 1 and the crusher lands exactly on
                // the target.
                float crushRatio = (Time.fixedTime - movementStartTime) / crushTime;
                float speed = crushRatio * (0.2f * crushRatio - 0.005f);
                transform.position = Vector2.Lerp(transform.position, target, speed);
            } else if (target == origin) {
                float retractRatio = (Time.fixedTime - movementStartTime) / retractTime;
                // Same ramp with the small term added, so it moves from the first step, e.g. with
                // retractTime 1, after 0.5 s the fraction is 0.5 × 0.105 = 0.0525.
                float speed = retractRatio * (0.005f + 0.2f * retractRatio);
                transform.position = Vector2.Lerp(transform.position, target, speed);
            }

        } else { //is inactive
            // While inactive it eases back to the end it started at, timed from the last
            // movementStartTime, so after a long time the fraction is 1 and it jumps straight
            // there.
            if (StartAtTarget) {
                target = crushTarget;
            } else {
                target = origin;
            }

            float retractRatio = (Time.fixedTime - movementStartTime) / retractTime;
            float speed = retractRatio * (0.005f + 0.2f * retractRatio);
            transform.position = Vector2.Lerp(transform.position, target, speed);
        }

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so this is units per second; the
        // blob handlers read it to push or kill players.
        velocity = ((Vector2)transform.position - prevPosition) / Time.deltaTime;
    }

    /// <summary>
    /// Always pushes the player. The player is killed only while the crusher heads to the crush
    /// target faster than 0.3, with optional particles at the first contact point tinted to the
    /// player's colour.
    /// </summary>
    public void OnBlobCollisionEnter(BlobCollision collision) {
        collision.PlayerData.PhysicsData.AddForce(velocity);

        if (target == crushTarget) {
            if (velocity.magnitude > 0.3f) {
                collision.PlayerData.GameplayData.KillPlayer();

                if (deathParticles != null) {
                    GameObject particles = PrefabHelper.Instantiate(deathParticles, collision.Collision.contacts[0].point);

                    if (particlesMatchPlayerColour) {
                        particles.GetComponent<ParticleSystem>().startColor = collision.PlayerData.GraphicsData.CharacterData.Colour;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires when a movable platform's bottom is at or below the crusher's top and its centre lies
    /// within the crusher's horizontal extent. The target swaps, any running wait is stopped, and
    /// the speed ramp restarts from now.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D collision) {
        if (IsMovableBlockCollider(collision.collider.gameObject)) {
            if (collision.gameObject.transform.position.y - collision.collider.bounds.extents.y <= transform.position.y + GetComponent<BoxCollider2D>().bounds.extents.y) {
                if (collision.gameObject.transform.position.x < transform.position.x + GetComponent<BoxCollider2D>().bounds.extents.x) {
                    if (collision.gameObject.transform.position.x > transform.position.x - GetComponent<BoxCollider2D>().bounds.extents.x) {
                        //work out whose target is which.
                        if (target == crushTarget) {
                            target = origin;
                        } else if (target == origin) {
                            target = crushTarget;
                        }
                        //starts timer
                        if (waitCoroutine != null) {
                            LifetimeManager.Instance.StopCoroutine(waitCoroutine);
                            waitCoroutine = null;
                        }
                        isWaitingAtDestination = false;
                        movementStartTime = Time.fixedTime;
                    }

                }

            }
        }
    }

    /// <summary>
    /// colliding makes FixedUpdate start the wait and makes WaitAtDestination treat it as a crush
    /// arrival; the zeroed velocity stands until FixedUpdate measures it again.
    /// </summary>
    public void OnCollisionStay2D(Collision2D collision) {
        if (IsMovableBlockCollider(collision.collider.gameObject)) {
            if (collision.gameObject.transform.position.y - collision.collider.bounds.extents.y <= transform.position.y + GetComponent<BoxCollider2D>().bounds.extents.y) {
                colliding = true;
                velocity = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Any platform leaving clears the flag; the next OnCollisionStay2D from a platform still in
    /// contact sets it again.
    /// </summary>
    public void OnCollisionExit2D(Collision2D collision) {
        if (IsMovableBlockCollider(collision.collider.gameObject)) {
            colliding = false;
        }
    }

    public void OnBlobCollisionStay(BlobCollision collision) {
        collision.PlayerData.PhysicsData.AddForce(velocity);
    }

    /// <summary>
    /// Puts the player at the crush target's edge on the side given by direction, offset by half
    /// the collider's size; for Left and Right the offset is applied to the player's own x.
    /// </summary>
    private void MovePlayerToBottomOfCrusher(BlobCollision collision) {
        if (direction == EnumDirection.Up) {
            collision.PlayerData.Transform.position = new Vector3(collision.PlayerData.Transform.position.x, crushTarget.y + crusherBoxCollider.bounds.extents.y, 0);
        }

        if (direction == EnumDirection.Down) {
            collision.PlayerData.Transform.position = new Vector3(collision.PlayerData.Transform.position.x, crushTarget.y - crusherBoxCollider.bounds.extents.y, 0);
        }

        if (direction == EnumDirection.Left) {
            collision.PlayerData.Transform.position = new Vector3(collision.PlayerData.Transform.position.x - crusherBoxCollider.bounds.extents.x, crushTarget.y, 0);
        }

        if (direction == EnumDirection.Right) {
            collision.PlayerData.Transform.position = new Vector3(collision.PlayerData.Transform.position.x + crusherBoxCollider.bounds.extents.x, crushTarget.y, 0);
        }
    }

    /// <summary>
    /// At the crush target it fires the arrival shake and event, waits, then retargets the origin;
    /// at the origin it waits, then retargets the crush target. Resetting movementStartTime at the
    /// end restarts the ramp for the next leg.
    /// </summary>
    private IEnumerator WaitAtDestination() {
        isWaitingAtDestination = true;

        if (target == crushTarget || colliding) {
            //has to stop moving when it first gets to the target
            //then waits for the time in the inspector to wait at the destination
            CrusherReachedCrushTarget();
            yield return Wait(timeToWaitAtDestination);
            target = origin;
            CrusherReset.Broadcast();
        } else if (target == origin) {
            yield return Wait(timeToWaitAtOrigin);
            target = crushTarget;
            CrusherStartedDropping.Broadcast();
        }
        isWaitingAtDestination = false;
        movementStartTime = Time.fixedTime;
    }

    /// <summary>
    /// Counts only unpaused frame time, e.g. a 2 s wait with a 1 s pause in it finishes after about
    /// 3 s.
    /// </summary>
    private IEnumerator Wait(float seconds) {
        float time = 0;
        while (time < seconds) {
            while (pauseControl.IsPaused) {
                yield return null;
            }

            time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Platforms of either player and merge targets count as blocks that can stop or reverse the
    /// crusher.
    /// </summary>
    private bool IsMovableBlockCollider(GameObject collider) {
        return collider.layer == LayerMask.NameToLayer("PlayerOnePlatform") || collider.layer == LayerMask.NameToLayer("PlayerTwoPlatform") || collider.layer == LayerMask.NameToLayer("MergeTarget");
    }

    private void CrusherReachedCrushTarget() {
        //screenshake event added
        ScreenShake.Instance.AddScreenShakeEvent(0.5f, 0, 0.5f, 0.5f, 0.1f, 0.5f, transform, 30);
        CrusherAtTarget.Broadcast();
    }

    /// <summary>
    /// Left empty; FixedUpdate reads IsActive directly.
    /// </summary>
    protected override void OnActiveChanged(bool previousActiveState) {

    }

    /// <summary>
    /// Draws the crush target box only for a crusher starting at the origin, sized from its local
    /// scale.
    /// </summary>
    private void OnDrawGizmos() {
        if (!startAtTarget) {
            Gizmos.color = new Color(1, 1, 1);
            Vector2 localScale = transform.localScale;
            Gizmos.DrawWireCube(crushTarget, new Vector3(localScale.x * 8, localScale.y * 11, 1));
        }
    }
}
