using UnityEngine;
using UObject = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using DaltaFen.Extensions;

/// <summary>
/// Applies a bouyant force that keeps an object floating on top of the liquid this object is under
/// </summary>
[LinkedDocumentation("https://docs.google.com/document/d/BUOYANT_OBJECT_DOC_ID/edit?usp=sharing")]
[RequireComponent(typeof(Rigidbody2D))]
public class BuoyantObject : RespawnResettable
{
  /// <summary>
  /// Seconds the RotateToZero coroutine takes.
  /// </summary>
  const float RotateToZeroTime = 1.0f;

  /// <summary>
  /// The buoyant this object is (how fast it rises when under water)
  /// </summary>
  [SerializeField]
  [Tooltip("The buoyant this object is (how fast it rises when under water)")]
  private float buoyancy = 0.0f;

  /// <summary>
  /// The amount of water drag that affects this object
  /// </summary>
  [SerializeField]
  [Tooltip("The amount of water drag that affects this object")]
  private float drag = 0.0f;

  /// <summary>
  /// The strength of the force applied to keep this object from rotating and remaining straight
  /// </summary>
  [SerializeField]
  [Tooltip("The strength of the force applied to keep this object from rotating and remaining straight")]
  private float stabiliseForce = 0.0f;

  /// <summary>
  /// The dampening for the rotational stabilise force, stops object rocking back and forth uncontrollably when trying to correct itself
  /// </summary>
  [SerializeField]
  [Tooltip("The dampening for the rotational stabilise force, stops object rocking back and forth uncontrollably when trying to correct itself")]
  private float angularDrag = 0.0f;

  /// <summary>
  /// Whether this bouyant object should move back and fourth between points
  /// </summary>
  [SerializeField]
  [Tooltip("Whether this bouyant object should move back and fourth between points")]
  private bool movingObject = false;

  /// <summary>
  /// The leftmost point the bouyant object should move to
  /// </summary>
  [SerializeField]
  [Tooltip("The leftmost point the bouyant object should move to")]
  private float leftMovePoint = 0.0f;

  /// <summary>
  /// The rightmost point the bouyant object should move to
  /// </summary>
  [SerializeField]
  [Tooltip("The rightmost point the bouyant object should move to")]
  private float rightMostPoint = 0.0f;

  /// <summary>
  /// The speed at which the bouyant object moves
  /// </summary>
  [SerializeField]
  [Tooltip("The speed at which the bouyant object moves")]
  private float moveSpeed = 0.0f;

  /// <summary>
  /// Whether the object should change it's rigid body mass when it hits the water
  /// </summary>
  [SerializeField]
  [Tooltip("Whether the object should change it's rigid body mass when it hits the water")]
  private bool changeMassOnHitWater = false;

  /// <summary>
  /// The new mass of the object if it hits the water
  /// </summary>
  [SerializeField]
  [Tooltip("The new mass of the object if it hits the water")]
  private float waterHitNewMass = 0.0f;

  /// <summary>
  /// Whether the platform should wait for both players before moving
  /// </summary>
  [SerializeField]
  [Tooltip("Whether the platform should wait for both players before moving")]
  private bool waitBothPlayersBeforeMoving = false;

  /// <summary>
  /// The buoyant this object is (how fast it rises when under water)
  /// </summary>
  public float Buoyancy
  {
    get
    {
      return buoyancy;
    }
  }

  /// <summary>
  /// The amount of water drag that affects this object
  /// </summary>
  public float Drag
  {
    get
    {
      return drag;
    }
  }

  /// <summary>
  /// The strength of the force applied to keep this object from rotating and remaining straight
  /// </summary>
  public float StabiliseForce
  {
    get
    {
      return stabiliseForce;
    }
  }

  /// <summary>
  /// The dampening for the rotational stabilise force, stops object rocking back and forth uncontrollably when trying to correct itself
  /// </summary>
  public float AngularDrag
  {
    get
    {
      return angularDrag;
    }
  }

  /// <summary>
  /// Whether this bouyant object should move back and fourth between points
  /// </summary>
  public bool MovingObject
  {
    get
    {
      return movingObject;
    }
  }

  /// <summary>
  /// The leftmost point the bouyant object should move to
  /// </summary>
  public float LeftMovePoint
  {
    get
    {
      return leftMovePoint;
    }
    set
    {
      leftMovePoint = value;
    }
  }

  /// <summary>
  /// The rightmost point the bouyant object should move to
  /// </summary>
  public float RightMostPoint
  {
    get
    {
      return rightMostPoint;
    }
    set
    {
      rightMostPoint = value;
    }
  }
  /// <summary>
  /// The rigidbody of this bouyant object
  /// </summary>
  public Rigidbody2D Body { get; private set; }

  /// <summary>
  /// The size (bounds extents) of this bouyant obeject
  /// </summary>
  public Vector2 Size { get; private set; }

  /// <summary>
  /// The last time this object was in water
  /// </summary>
  private float lastInWater = float.MinValue;

  /// <summary>
  /// Whether this object is currently in the water
  /// </summary>
  private bool CurrentlyInWater
  {
    get
    {
      // Counts as in water for 0.3 s after the last SetInWater call, so a water zone must call it
      // at least that often. The float.MinValue start value makes this false until the first call.
      return Time.time - lastInWater < 0.3f;
    }
  }

  /// <summary>
  /// Called by a water zone to inform it water is touching this object
  /// </summary>
  public void SetInWater()
  {
    // lastInWater still at float.MinValue means this is the first water contact, so the mass and
    // rotation change happen once. ResetObject does not reset lastInWater, so they are not
    // repeated after a respawn.
    if (lastInWater == float.MinValue && changeMassOnHitWater)
    {
      Body.mass = waterHitNewMass;
      // Only a body that could rotate is frozen and eased back to zero; an already frozen body
      // keeps its angle.
      if (!Body.freezeRotation)
      {
        Body.freezeRotation = true;
        StartCoroutine(RotateToZero());
      }
    }
    lastInWater = Time.time;
  }

  void Start()
  {
    // ResetObject returns the object to this position.
    startPosition = transform.position;
    Body = GetComponent<Rigidbody2D>();
    // Registers with WaterZone; OnDestroy deregisters it.
    WaterZone.RegisterBuoyantObject(this);
    startX = transform.position.x;
    lastPosition = transform.position;

    // Needs a Renderer on this object or a child. The size is that renderer's half-extents.
    Size = GetComponentInChildren<Renderer>().bounds.extents;
  }

  /// <summary>
  /// Whether the object is current moving to the right
  /// </summary>
  private bool movingRight = false;

  /// <summary>
  /// The start x position
  /// </summary>
  private float startX = 0;

  /// <summary>
  /// The position of this object last frame if it is moving so players maintain their x distance from it
  /// </summary>
  private Vector2? oldPosition = null;

  /// <summary>
  /// Whether this moving object has started moving yet
  /// </summary>
  private bool startedMoving = false;

  /// <summary>
  /// The position this object started at
  /// </summary>
  private Vector2 startPosition;

  /// <summary>
  /// Position of the body last frame
  /// </summary>
  private Vector2 lastPosition;

  void FixedUpdate()
  {

    if (movingObject && CurrentlyInWater)
    {
      if (!startedMoving)
      {
        // With waitBothPlayersBeforeMoving, exactly two touching players start the movement;
        // otherwise any one does. Once started it keeps moving until ResetObject.
        if ((waitBothPlayersBeforeMoving && touchingPlayers.Count == 2) || (!waitBothPlayersBeforeMoving && touchingPlayers.Count > 0))
        {
          startedMoving = true;
        }
        else
        {
          return;
        }
      }

      // Bounds are offsets from startX, not from the current position. Direction flips only after
      // a bound is passed, so momentum carries the object slightly beyond it. Example: startX 10,
      // leftMovePoint -3, rightMostPoint 4 turns it after x passes 14 and again below 7.
      if (movingRight)
      {
        if (transform.position.x > startX + rightMostPoint)
        {
          movingRight = false;
        }
      }
      else
      {
        if (transform.position.x < startX + leftMovePoint)
        {
          movingRight = true;
        }
      }

      // This is a force, not a velocity, so the actual speed depends on mass and drag.
      Vector2 directionVector = new Vector2(movingRight == false ? -moveSpeed : moveSpeed, 0);

      Body.AddForce(directionVector, ForceMode2D.Force);

      Vector2 delta = Vector2.zero;
      if (oldPosition != null)
      {
        delta = (Vector2)transform.position - oldPosition.Value;
      }
      delta.y = 0;

      RemoveDistantPlayers();

      MoveTouchingPlayers(delta);

      oldPosition = transform.position;
    }
  }

  /// <summary>
  /// Removes a player that is too far away from this object
  /// </summary>
  void RemoveDistantPlayers()
  {
    for (int i = 0; i < touchingPlayers.Count; i++)
    {
      // Removes at most one player beyond 10 units per step; the break avoids reading indices that
      // shifted after RemoveAt.
      if (Vector2.Distance(transform.position, touchingPlayers[i].Player.Transform.position) > 10)
      {
        touchingPlayers.RemoveAt(i);
        break;
      }
    }
  }

  /// <summary>
  /// Moves all of the players touching this rigidbody with it
  /// </summary>
  void MoveTouchingPlayers(Vector2 delta)
  {
    for (int i = 0; i < touchingPlayers.Count; i++)
    {
      var touchingPlayer = touchingPlayers[i];
      // With little horizontal input (below 0.2) the player is pinned at its stored x offset and
      // keeps its own height. Otherwise the offset is updated to wherever the player steered.
      // Example: object at x 5 with offset 1.5 puts the player at x 6.5.
      if (Mathf.Abs(touchingPlayer.Player.MovementData.ThumbDirection.x) < 0.2f)
      {
        float playerHeight = touchingPlayer.Player.Transform.position.y;
        // The height is restored straight after, so only the object's horizontal position, plus
        // its z, is followed.
        touchingPlayer.Player.Transform.position = transform.position + (Vector3)touchingPlayer.Offset;
        touchingPlayer.Player.Transform.SetY(playerHeight);
      }
      else
      {
        //Update offset from transform
        touchingPlayer.Offset = touchingPlayer.Player.Transform.position - transform.position;
      }
    }

    lastPosition = transform.position;
  }

  void OnDestroy()
  {
    WaterZone.DeregisterBuoyantObjects(this);
  }

  /// <summary>
  /// A list of the players touching this object
  /// </summary>
  private List<TouchingPlayer> touchingPlayers = new List<TouchingPlayer>();

  void OnBlobCollisionEnter(BlobCollision collision)
  {
    // The offset is captured on first contact only; a repeated enter keeps the existing entry.
    if (!HasTouchingPlayer(collision.PlayerData))
    {
      touchingPlayers.Add(new TouchingPlayer
      {
        Player = collision.PlayerData,
        Offset = collision.PlayerData.Transform.position - transform.position
      });
    }
  }

  void OnBlobCollisionExit(BlobCollision collision)
  {
    // Removes the first matching entry and stops, since a player is only ever added once.
    for (int i = 0; i < touchingPlayers.Count; i++)
    {
      if (touchingPlayers[i].Player == collision.PlayerData)
      {
        touchingPlayers.RemoveAt(i);
        break;
      }
    }
  }

  /// <summary>
  /// Returns whether a player is currently colliding with this buoyant object
  /// </summary>
  private bool HasTouchingPlayer(PlayerData player)
  {
    for (int i = 0; i < touchingPlayers.Count; i++)
    {
      if (touchingPlayers[i].Player == player)
      {
        return true;
      }
    }
    return false;
  }

  void OnDrawGizmos()
  {
    if (movingObject)
    {
      Gizmos.color = Color.blue;

      // Markers use the current position, not startX, so they match the real bounds only while the
      // object is at its start.
      Gizmos.DrawWireSphere(new Vector3(transform.position.x + LeftMovePoint, transform.position.y), 1.0f);
      Gizmos.DrawWireSphere(new Vector3(transform.position.x + RightMostPoint, transform.position.y), 1.0f);
    }
  }

  /// <summary>
  /// Rotates the object to zero
  /// </summary>
  IEnumerator RotateToZero()
  {
    float startRotation = transform.eulerAngles.z;

    var time = 0.0f;
    while (time < RotateToZeroTime)
    {
      // Fraction of RotateToZeroTime elapsed, from 0 to 1; 0.5 s in gives 0.5.
      var amount = Mathf.InverseLerp(0.0f, RotateToZeroTime, time);
      transform.SetRotation(Mathfx.Hermite(startRotation, 0.0f, amount));

      time += Time.deltaTime;

      yield return null;
    }

    // The loop can exit before the fraction reaches 1, so the final angle is set exactly.
    transform.SetRotation(0.0f);
  }

  /// <summary>
  /// Mass, frozen rotation, movement direction and lastInWater keep their current values.
  /// </summary>
  public override void ResetObject()
  {
    transform.position = startPosition;
    Body.velocity = Vector2.zero;
    startedMoving = false;
    touchingPlayers.Clear();

    oldPosition = null;
  }

  /// <summary>
  /// Contains information for a player
  /// </summary>
  private class TouchingPlayer
  {
    public PlayerData Player;
    /// <summary>
    /// Offset from the object to the player. It is recorded on contact and refreshed while the
    /// player steers.
    /// </summary>
    public Vector2 Offset;
  }
}
