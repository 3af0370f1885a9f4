// Stand-in for the Unify Community Wiki "Mathfx" script: eased interpolations (Hermite, Sinerp, Coserp) between two values.
using UnityEngine;

public class Mathfx
{
    /// <summary>Smoothstep ease in and out: t*t*(3 - 2t), t clamped to [0, 1].</summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, HermiteFactor(value));
    }

    public static Vector2 Hermite(Vector2 start, Vector2 end, float value)
    {
        return Vector2.Lerp(start, end, HermiteFactor(value));
    }

    public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, HermiteFactor(value));
    }

    public static Color Hermite(Color start, Color end, float value)
    {
        return Color.Lerp(start, end, HermiteFactor(value));
    }

    /// <summary>Ease out: fast at the start, along a quarter sine.</summary>
    public static float Sinerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, SinerpFactor(value));
    }

    /// <summary>Ease in: slow at the start, along a quarter cosine.</summary>
    public static float Coserp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, CoserpFactor(value));
    }

    public static Vector2 Coserp(Vector2 start, Vector2 end, float value)
    {
        return Vector2.Lerp(start, end, CoserpFactor(value));
    }

    public static Vector3 Coserp(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, CoserpFactor(value));
    }

    /// <summary>Plain linear interpolation, not clamped.</summary>
    public static float Lerp(float start, float end, float value)
    {
        return ((1f - value) * start) + (value * end);
    }

    private static float HermiteFactor(float value)
    {
        float t = Mathf.Clamp01(value);
        return t * t * (3f - 2f * t);
    }

    private static float SinerpFactor(float value)
    {
        return Mathf.Sin(Mathf.Clamp01(value) * Mathf.PI * 0.5f);
    }

    private static float CoserpFactor(float value)
    {
        return 1f - Mathf.Cos(Mathf.Clamp01(value) * Mathf.PI * 0.5f);
    }
}
