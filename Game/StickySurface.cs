using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// Makes a 2D surface sticky, preventing movement until the player stops touching it or walks off
/// </summary>
[LinkedDocumentation("https://docs.google.com/document/d/STICKY_SURFACE_DOC_ID/edit?usp=sharing")]
[RequireComponent(typeof(Rigidbody2D))]
public class StickySurface : MonoBehaviour
{
  /// <summary>
  /// The particle effect to spawn when the player sticks to the wall
  /// </summary>
  [SerializeField]
  [Tooltip("The particle effect to spawn when the player sticks to the wall")]
  private GameObject stuckParticles = null;

  /// <summary>
  /// The particle effect to spawn when the player sticks to the wall
  /// </summary>
  public GameObject StuckParticles
  {
    get
    {
      return stuckParticles;
    }
    set
    {
      stuckParticles = value;
    }
  }

  /// <summary>
  /// The rigidbody of this sticky surface
  /// </summary>
  private Rigidbody2D body;

  /// <summary>
  /// Optional reference to a moving platform that will deattach players if they get stuck
  /// </summary>
  private MovingPlatforms movingPlatform;

  /// <summary>
  /// The event faker for when the player sticks to this surface
  /// </summary>
  public readonly EventBroadcaster PlayerStuck = new EventBroadcaster();

  /// <summary>
  /// Called when the player collides with this sticky surface
  /// </summary>
  public void OnBlobCollisionEnter(BlobCollision collision)
  {
    // A player that is already stuck is ignored, so the particles, the event and the platform
    // attach happen once per stick.
    if (!collision.PlayerData.MovementData.StuckController.CurrentlyStuck)
    {
      collision.PlayerData.MovementData.StuckController.StickPlayer(body);

      if (stuckParticles != null)
      {
        // The particles spawn at the first contact point of the collision.
        DaltaFen.Helper.PrefabHelper.Instantiate(stuckParticles, collision.Collision.contacts[0].point);
      }

      PlayerStuck.Broadcast();

      // On a moving platform, the newly stuck player is handed to it so the platform can carry it.
      if (movingPlatform != null)
      {
        movingPlatform.AttachPlayer(collision.PlayerData);
      }
    }
  }

  void Start()
  {
    body = GetComponent<Rigidbody2D>();

    // Also checks this object itself. Unstick listeners are added only when a platform exists,
    // since they only detach from it.
    movingPlatform = GetComponentInParent<MovingPlatforms>();
    if (movingPlatform != null)
    {
      RegisterPlayerUnstickEvent(PlayerInfo.Instance.PlayerOneData);
      RegisterPlayerUnstickEvent(PlayerInfo.Instance.PlayerTwoData);
    }
  }

  void RegisterPlayerUnstickEvent(PlayerData player)
  {
    // When this player comes unstuck it is detached from the platform.
    player.MovementData.StuckController.PlayerUnStuck.AddListener(() =>
    {
      movingPlatform.DeattachPlayer(player);
    });
  }
}
