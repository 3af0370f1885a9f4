using UnityEngine;

/// <summary>
/// Animation culling used for culling animations that are a far distance from the player (and potentially not seen)
/// </summary>
[System.Obsolete("Need to review this and come up with something smarter?", true)]
public class AnimationCuller : MonoBehaviour
{
    /// <summary>
    /// The distance before disabling animations.
    /// </summary>
    [SerializeField]
    private float disableDistance = 100f;
}
