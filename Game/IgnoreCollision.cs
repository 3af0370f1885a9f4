using UnityEngine;

/// <summary>
/// A class which sets this colliders collider to ignore with the attach collider
/// </summary>
public class IgnoreCollision : MonoBehaviour
{
    // Cached collider to ignore
    [SerializeField]
    private Collider2D otherCollider;

    /// <summary>
    /// Start is called before the first frame update
    /// </summary>
    void Start ()
    {
        // Only the first Collider2D found on this object is paired with otherCollider. Any other
        // colliders here still collide with it.
        Physics2D.IgnoreCollision(GetComponent<Collider2D>(), otherCollider, true);
    }
}
