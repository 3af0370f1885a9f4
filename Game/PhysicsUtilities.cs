/*
 * Builds a 2D layer mask of every layer that the named layer is set to collide with in the
 * Physics2D collision matrix.
 */
using UnityEngine;

public class PhysicsUtilities
{
    public static int GetLayerMask(string layerName)
    {
        int i = LayerMask.NameToLayer(layerName);
        int layerMask = 0;
        for (int l = 0; l < 32; l++)
        {
            if (!Physics2D.GetIgnoreLayerCollision(i, l))
                layerMask |= 1 << l;
        }
        return layerMask;
    }
}
