/*
 * Detects a player standing on a switch by casting three short rays along the switch's local up
 * axis: one at its center and one on each side. Update runs the check only while the players'
 * center point is near. It raises activation and enter once when a press starts, stay on each
 * later frame of the press, and exit when no ray hits. SwitchActivated exposes the activation
 * broadcaster through ISwitch.
 */
using UnityEngine;

/// <summary>
/// A switch component that can be stepped on
/// </summary>
[LinkedDocumentation("https://docs.example/switches-component")]
public class SwitchesComponent : MonoBehaviour, ISwitch
{
    // Bug - Limit the check to only be inside a reasonable radius, otherwise the segment gets clamped to the collider if the ray is too far away
    private const float CHECK_THRESHOLD_DISTANCE = 50f;
    private const float BUTTON_PRESS_DISTANCE = 1f;
    /// <summary>
    /// Sideways spacing of the outer rays; with 1, they start 1 unit left and 1 unit right of the
    /// center.
    /// </summary>
    private const float RAYCAST_SPLIT_DISTANCE = 1f;

    private bool isActive = false;

    /// <summary>
    /// One bit per player layer, built in Start; for example, layers 8 and 9 give 256 | 512 = 768.
    /// </summary>
    private int raycastLayerMask;

    public readonly EventBroadcaster SwitchOnEnter = new EventBroadcaster();
    public readonly EventBroadcaster SwitchOnExit = new EventBroadcaster();
    public readonly EventBroadcaster SwitchOnStay = new EventBroadcaster();

    public readonly EventBroadcaster switchActivated = new EventBroadcaster();
    public EventBroadcaster SwitchActivated { get { return switchActivated; } }

    private void Start()
    {
        raycastLayerMask = 1 << LayerMask.NameToLayer("PlayerOne") | 1 << LayerMask.NameToLayer("PlayerTwo");
    }

    private void Update()
    {
        // Beyond this distance, isActive keeps its value, so no exit fires while the players are
        // far away.
        if (Vector2.Distance(PlayerInfo.Instance.PlayerCenterPoint, transform.position) < CHECK_THRESHOLD_DISTANCE)
        {
            if ((PlayerInRaycasts()))
            {
                // isActive holds the press state between frames, so activation and enter fire only
                // on the first frame of a press.
                if (!isActive)
                {
                    isActive = true;
                    switchActivated.Broadcast();
                    SwitchOnEnter.Broadcast();
                }
                else
                {
                    SwitchOnStay.Broadcast();
                }
            }
            else if (isActive)
            {
                isActive = false;
                if (SwitchOnExit != null)
                    SwitchOnExit.Broadcast();
            }
        }
    }

    private bool PlayerInRaycasts()
    {
        // The || short-circuits, so the side rays are cast only when the center ray misses.
        return PlayerInRaycast(transform.position) || PlayerInRaycast(transform.position + (-transform.right) * RAYCAST_SPLIT_DISTANCE) || PlayerInRaycast(transform.position + (transform.right) * RAYCAST_SPLIT_DISTANCE);
    }

    private bool PlayerInRaycast(Vector3 origin)
    {
        var rayCastHit = Physics2D.Raycast(origin, transform.up, BUTTON_PRESS_DISTANCE, raycastLayerMask);
        // A hit is discarded when the physics collision matrix ignores the pair formed by the hit
        // player's layer and this switch's layer.
        return rayCastHit && !Physics2D.GetIgnoreLayerCollision(rayCastHit.collider.gameObject.layer, gameObject.layer);
    }

    /// <summary>
    /// Draws, in magenta, the same three ray segments that the detection casts.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 1);
        Gizmos.DrawLine(transform.position, transform.position + transform.up * BUTTON_PRESS_DISTANCE);
        Gizmos.DrawLine(transform.position + (-transform.right) * RAYCAST_SPLIT_DISTANCE, transform.position + (-transform.right) * RAYCAST_SPLIT_DISTANCE + transform.up * BUTTON_PRESS_DISTANCE);
        Gizmos.DrawLine(transform.position + (transform.right) * RAYCAST_SPLIT_DISTANCE, transform.position + (transform.right) * RAYCAST_SPLIT_DISTANCE + transform.up * BUTTON_PRESS_DISTANCE);
    }

}
