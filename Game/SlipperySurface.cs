using System.Collections;
using System.Collections.Generic;
using DaltaFen;
using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Used to make anything slippery. Gives it a physics material of low friction and also controls the 
/// gravity strength and other parameters of the player to give it a sliding effect
/// </summary>
public class SlipperySurface : MonoBehaviour
{
  /// <summary>
  /// The friction of this slippery surface
  /// </summary>
  [SerializeField]
  [Tooltip("The friction of this slippery surface")]
  private float friction = 0.0f;

  /// <summary>
  /// The modified gravity scale the blob will experiance when on this platform
  /// </summary>
  [SerializeField]
  [Tooltip("The modified gravity scale the blob will experiance when on this platform")]
  private float modifiedGravityScale = 5.0f;

  /// <summary>
  /// The amount of time to disable the speed limiter for
  /// </summary>
  [SerializeField]
  [Tooltip("The amount of time to disable the speed limiter for")]
  private float disableSpeedLimiterTime = 0.0f;

  /// <summary>
  /// The modified gravity scale the blob will experiance when on this platform
  /// </summary>
  public float ModifiedGravityScale
  {
    get
    {
      return modifiedGravityScale;
    }
    set
    {
      modifiedGravityScale = value;
    }
  }

  /// <summary>
  /// The friction of this slippery surface
  /// </summary>
  public float Friction
  {
    get
    {
      return friction;
    }
    set
    {
      friction = value;
    }
  }

  /// <summary>
  /// The amount of time to disable the speed limiter for
  /// </summary>
  public float DisableSpeedLimiterTime
  {
    get
    {
      return disableSpeedLimiterTime;
    }
    set
    {
      disableSpeedLimiterTime = value;
    }
  }

  /// <summary>
  /// Whether to re-enable the ground speed limiter when this platform becomes disabled
  /// </summary>
  public bool ReEnableGroundSpeedLimiterImmediatly { get; set; }

  /// <summary>
  /// The normal grav scale of the player
  /// </summary>
  private float originalGravityScale = 0.0f;

  void Start()
  {
    // Player one's gravity scale is read once here and later restored to both players.
    originalGravityScale = PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.standardMovement.GravityScale;

    // A new material per surface, so its friction does not change colliders that share another
    // material. Friction is read only here, so later changes to Friction do not reach the
    // collider.
    PhysicsMaterial2D slipperySurfaceMaterial = new PhysicsMaterial2D()
    {
      friction = friction
    };

    Collider2D bounceableCollider = GetComponent<Collider2D>();
    // Falls back to a child collider. With none, Start returns early and the death listeners are
    // never added.
    if (bounceableCollider == null)
    {
      bounceableCollider = GetComponentInChildren<Collider2D>();
    }
    if (bounceableCollider == null)
    {
      Debug.Log("Slippery surface on object without collider: " + gameObject.name);
      return;
    }
    bounceableCollider.sharedMaterial = slipperySurfaceMaterial;

    InitDictionary();

    // On death the player's pending exit is stopped and its settings are restored, so a respawned
    // player does not keep sliding.
    PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerKilled.AddListener(() =>
    {
      RemovePlayerOnDeath(PlayerInfo.Instance.PlayerOneData);
    });
    PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerKilled.AddListener(() =>
    {
      RemovePlayerOnDeath(PlayerInfo.Instance.PlayerTwoData);
    });
  }

  private bool dictionaryInit = false;
  void InitDictionary()
  {
    // Called at every entry point, so lookups by player find a key even when Start returned early.
    if (!dictionaryInit)
    {
      exitSlipperyCoroutine[PlayerInfo.Instance.PlayerOneData] = null;
      exitSlipperyCoroutine[PlayerInfo.Instance.PlayerTwoData] = null;
      dictionaryInit = true;
    }
  }

  List<PlayerData> activePlayers = new List<PlayerData>();
  Dictionary<PlayerData, Coroutine> exitSlipperyCoroutine = new Dictionary<PlayerData, Coroutine>();

  /// <summary>
  /// Removes the player due to death if they are touching this object
  /// </summary>
  void RemovePlayerOnDeath(PlayerData player)
  {
    InitDictionary();
    if (exitSlipperyCoroutine[player] != null)
    {
      StopCoroutine(exitSlipperyCoroutine[player]);
      exitSlipperyCoroutine[player] = null;
    }

    if (activePlayers.Contains(player))
    {
      activePlayers.Remove(player);

      player.MovementData.SpeedLimiter.DisableGroundSlowdown = false;

      player.MovementData.MovementParameters.standardMovement.GravityScale = originalGravityScale;
    }
  }

  void OnBlobCollisionEnter(BlobCollision collision)
  {
    InitDictionary();
    // Re-entering during the 0.4 s grace period stops the pending restore, so the slippery
    // settings stay in place.
    if (exitSlipperyCoroutine[collision.PlayerData] != null)
    {
      StopCoroutine(exitSlipperyCoroutine[collision.PlayerData]);
    }

    collision.PlayerData.MovementData.SpeedLimiter.DisableGroundSlowdown = true;

    // Gravity changes only when the player's movement data allows it. The ground slowdown is
    // disabled either way.
    if (collision.PlayerData.MovementData.GravityModifierAllowed)
    {
      collision.PlayerData.MovementData.MovementParameters.standardMovement.GravityScale = modifiedGravityScale;
    }

    if (!activePlayers.Contains(collision.PlayerData))
    {
      activePlayers.Add(collision.PlayerData);
    }

    // Zero or a negative time leaves the speed limiter alone.
    if (disableSpeedLimiterTime > 0.0f)
    {
      collision.PlayerData.MovementData.SpeedLimiter.DisableTime(disableSpeedLimiterTime);
    }
  }

  void OnBlobCollisionExit(BlobCollision collision)
  {
    InitDictionary();
    activePlayers.Remove(collision.PlayerData);
    // Leaving schedules a restore instead of doing it at once, so a brief loss of contact does not
    // reset the player.
    exitSlipperyCoroutine[collision.PlayerData] = StartCoroutine(ExitSlipperySurface(collision.PlayerData));
  }

  IEnumerator ExitSlipperySurface(PlayerData player)
  {
    if (ReEnableGroundSpeedLimiterImmediatly)
    {
      RemovePlayer(player, true);
    }
    else
    {
      yield return new WaitForSeconds(0.4f);
      RemovePlayer(player);
    }
  }

  void RemovePlayer(PlayerData player, bool immediate = false)
  {
    // After the wait the player is restored only if it has not touched the surface again. An
    // immediate exit restores it regardless.
    if (!activePlayers.Contains(player) || immediate)
    {
      player.MovementData.SpeedLimiter.DisableGroundSlowdown = false;
      player.MovementData.MovementParameters.standardMovement.GravityScale = originalGravityScale;
    }

    exitSlipperyCoroutine[player] = null;
  }

  /// <summary>
  /// Used for cleaning up if this object is destroyed from some external source
  /// </summary>
  public void Destroyed()
  {
    // Every player still touching the surface gets its original gravity and ground slowdown back.
    exitSlipperyCoroutine[PlayerInfo.Instance.PlayerOneData] = null;
    exitSlipperyCoroutine[PlayerInfo.Instance.PlayerTwoData] = null;

    foreach (var player in activePlayers)
    {
      player.MovementData.SpeedLimiter.DisableGroundSlowdown = false;
      player.MovementData.MovementParameters.standardMovement.GravityScale = originalGravityScale;
    }
    activePlayers.Clear();
  }

  private bool appEnding = false;

  void OnApplicationQuit()
  {
    appEnding = true;
  }
}
