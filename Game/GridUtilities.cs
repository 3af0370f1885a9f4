/*
 * Snaps a point to the nearest grid intersection, axis by axis.
 */
using UnityEngine;

public class GridUtilities
{
    public static Vector2 SnapPointToGrid(Vector2 point, Vector2 gridSize)
    {
        Vector2 gridSnap = new Vector2(1 / gridSize.x, 1 / gridSize.y);
        // With grid 0.5, x 1.3 becomes Round(2.6) / 2 = 1.5.
        return new Vector2(
            Mathf.Round(point.x * gridSnap.x) / gridSnap.x,
            Mathf.Round(point.y * gridSnap.y) / gridSnap.y
        );
    }
}
