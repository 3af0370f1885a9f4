using UnityEngine;
using UObject = UnityEngine.Object;

/// <summary>
/// A category that contains all objects that can be bounced around such as physics cubes and the player
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class BounceableObject : MonoBehaviour
{
  /// <summary>
  /// The rgidbody of this bouncy object
  /// </summary>
  public Rigidbody2D BouncyRigidBody { get; private set; }

  /// <summary>
  /// BouncyRigidBody stays null until Start runs, so it must not be read in Awake.
  /// </summary>
  void Start()
  {
    BouncyRigidBody = GetComponent<Rigidbody2D>();
  }
}
