using UnityEngine;

/// <summary>
/// Cubic Bezier curves.
/// </summary>
public static class BezierCurve
{
    /// <summary>
    /// The point at t (0 to 1) on the curve from start to end, shaped by the two control points.
    /// </summary>
    public static Vector2 GetBezierPoint(float t, Vector2 start, Vector2 end, Vector2 firstControl, Vector2 secondControl)
    {
        float u = 1f - t;
        return u * u * u * start + 3f * u * u * t * firstControl + 3f * u * t * t * secondControl + t * t * t * end;
    }
}
