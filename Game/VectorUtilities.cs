/*
 * Static 2D point helpers for translating, scaling and rotating by an angle in radians, either
 * about the origin or about a pivot.
 */
using UnityEngine;

public class VectorUtilities
{
    public static Vector2 Translate(Vector2 point, Vector2 translation)
    {
        return point + translation;
    }

    public static Vector2 Rotate(Vector2 point, float rotation)
    {
        return new Vector2(
                point.x * Mathf.Cos(rotation) - point.y * Mathf.Sin(rotation),
                point.x * Mathf.Sin(rotation) + point.y * Mathf.Cos(rotation)
            );
    }

    public static Vector2 Rotate(Vector2 point, Vector2 pivot, float rotation)
    {
        // Shifts the pivot to the origin, rotates, then shifts back. Rotating (2,1) by π/2 about
        // (1,1) gives (1,2).
        point -= pivot;
        return Rotate(point, rotation) + pivot;
    }

    public static Vector2 Scale(Vector2 point, float scale)
    {
        return point * scale;
    }
}
