using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the colour of the SpriteRenderer on this object to a target colour over time. One
/// manager serves each sprite, and a new transition replaces the one running.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteColourManager : MonoBehaviour
{
    private Coroutine transition;

    /// <summary>
    /// Blends from the sprite's current colour to target over duration seconds (scaled time). A
    /// duration of 0 or less sets the colour at once.
    /// </summary>
    public void PlayTransition(Color target, float duration)
    {
        if (transition != null)
        {
            StopCoroutine(transition);
            transition = null;
        }

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (duration <= 0f || !gameObject.activeInHierarchy)
        {
            spriteRenderer.color = target;
            return;
        }
        transition = StartCoroutine(Transition(spriteRenderer, target, duration));
    }

    private IEnumerator Transition(SpriteRenderer spriteRenderer, Color target, float duration)
    {
        Color start = spriteRenderer.color;
        float time = 0f;
        while (time < duration)
        {
            spriteRenderer.color = Color.Lerp(start, target, time / duration);
            yield return null;
            time += Time.deltaTime;
        }
        spriteRenderer.color = target;
        transition = null;
    }
}
