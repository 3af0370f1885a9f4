// Stand-in for UnityEngine 2D physics enums: ForceMode2D, RigidbodyConstraints2D, CollisionDetectionMode2D.
using System;

namespace UnityEngine
{
    /// <summary>How AddForce/AddTorque apply: Force over the next step, Impulse at once.</summary>
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>Axes a body may not move or turn on (1 = position x, 2 = position y).</summary>
    [Flags]
    public enum RigidbodyConstraints2D
    {
        FreezeRotation = 4,
        FreezeAll = 7
    }

    /// <summary>Held as state only; the stand-in resolves every body the same way.</summary>
    public enum CollisionDetectionMode2D
    {
        Continuous = 1
    }
}
