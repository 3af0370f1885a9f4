/*
 * Removes itself in Start. Its LateUpdate turns a jelly sprite on as soon as the player's position
 * lies inside the stored bounds. When the player is outside, it schedules the sprite to turn off
 * after two seconds through LifetimeManager, and that pending turn-off is cancelled if the player
 * comes back in.
 */
using DaltaFen.Helper;
using UnityEngine;

public class JellySpriteInteractCuller : MonoBehaviour
{
    private const float delayDeactivate = 2.0f;
    
    [SerializeField]
    [Tooltip("The collider whoes bounds will be checked for players passing through")]
    private BoxCollider2D boundsCollider;

    [SerializeField]
    [Tooltip("The player to check when passing through")]
    private bool playerOne;

    private UnityJellySprite jellySprite;
    private Transform playerTransform;

    private Bounds bounds;

    /// <summary>
    /// Non-null only while a delayed turn-off is pending; the callback clears it and re-entry stops
    /// it, so at most one is queued.
    /// </summary>
    private Coroutine deactivateRoutine;
    
    private void Start()
    {
        Destroy(this);
    }

    private void LateUpdate()
    {
        if ((jellySprite.enabled == false) && bounds.Contains(playerTransform.position))
        {
            jellySprite.enabled = true;
            
            if (deactivateRoutine != null)
            {
                // A coroutine can only be stopped on the MonoBehaviour that started it, which here
                // is LifetimeManager.Instance.
                LifetimeManager.Instance.StopCoroutine(deactivateRoutine);
                deactivateRoutine = null;
            }
        }
        else if ((jellySprite.enabled == true) && (bounds.Contains(playerTransform.position)== false) && (deactivateRoutine == null))
        {
            deactivateRoutine = LifetimeManager.Instance.DelayedCallback(delayDeactivate, () =>
            {
                jellySprite.enabled = false;
                deactivateRoutine = null;
            });
        }
    }
}
