using UnityEngine;

/// <summary>
/// Animation utility class.
/// </summary>
public class AnimationUtilities
{
    /// <summary>
    /// Plays an animation again
    /// </summary>
    /// <param name="animator">Animator.</param>
    public static void RePlayAnimation(Animator animator)
    {
        animator.enabled = true;

        // This restarts the current layer-0 state from time 0, and it re-enables the animator
        // first.
        animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, 0f);
    }
}
