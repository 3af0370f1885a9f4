/*
 * Declares a serialized player offset and a material reference, with no logic.
 */
using UnityEngine;

public class JellyTerrain : MonoBehaviour
{
    [SerializeField]
    private Vector2 playerOffset;

    private Material material;
}
