using UnityEngine;

/// <summary>
/// Attached to specific cameraNoFollowBox objects inside scene
/// </summary>
public class CameraNoFollowBox : MonoBehaviour
{
    /// <summary>
    /// The bounds of the no follow zone
    /// </summary>
    [SerializeField]
    [Tooltip("The bounds of the no follow zone")]
    private Vector2 bounds;

    /// <summary>
    /// The actual bounds
    /// </summary>
    private Bounds fullBounds;

    /// <summary>
    /// Whether a given point is within bounds
    /// </summary>
    /// <returns><c>true</c>, if within bounds was pointed, <c>false</c> otherwise.</returns>
    /// <param name="point">Point.</param>
    public bool PointWithinBounds(Vector2 point)
    {
        // The point is taken at z 0, and the box has zero depth at this object's z. A point only
        // counts as inside when the object sits at z 0.
        return fullBounds.Contains(point);
    }

    /// <summary>
    /// Run when the component is created
    /// </summary>
    private void Start()
    {
        UpdateBounds();
    }

    /// <summary>
    /// Run when the component is loaded or changed in edit mode
    /// </summary>
    private void OnValidate()
    {
        UpdateBounds();
    }

    /// <summary>
    /// Updates the bounds
    /// </summary>
    private void UpdateBounds()
    {
        // bounds is the full size centred on the object. For example, (10, 4) at the origin covers
        // x -5 to 5 and y -2 to 2. It is recomputed only in Start and OnValidate, so moving the
        // object at runtime leaves the box behind.
        fullBounds = new Bounds(transform.position, bounds);
    }

    /// <summary>
    /// Run when gizmos are drawn in the editor
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The gizmo draws the same centre and size as fullBounds.
        Gizmos.DrawWireCube(transform.position, bounds);
    }
}
