using UnityEngine;

/// <summary>
/// Animate button component.
/// </summary>
[System.Obsolete("No longer using buttons?", true)]
public class AnimateButtonComponent : MonoBehaviour
{
    /// <summary>
    /// The new button position.
    /// </summary>
    private Vector2 newButtonPosition;

    /// <summary>
    /// Whether the animation has been triggered.
    /// </summary>
    private bool animationTriggered;

    /// <summary>
    /// Run when the component is created
    /// </summary>
    void Start()
    {
        newButtonPosition = transform.localPosition;
    }

    /// <summary>
    /// Run every frame
    /// </summary>
    void Update()
    {
        // The button moves at most 0.1 units per frame, so the speed depends on frame rate. The
        // 0.5 drop takes five frames.
        transform.localPosition = Vector3.MoveTowards(transform.localPosition, newButtonPosition, 0.1f);

    }

    /// <summary>
    /// Animates the button moving down.
    /// </summary>
    public void Animate()
    {
        // Only the first call sets a target. Later calls leave the button where it is.
        if (!animationTriggered)
        {
            newButtonPosition = transform.localPosition + (Vector3.down * 0.5f);
            animationTriggered = true;
        }
    }
}
