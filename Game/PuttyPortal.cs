/*
 * Teleports a blob that enters the trigger to a point offset from the portal, but only while the
 * portal is active. The sprite is shown only while active, and PlayerTransported is broadcast with
 * the moved player.
 */
using UnityEngine;

[RequireComponent(typeof(AreaTriggerComponent))]
[RequireComponent(typeof(SpriteRenderer))]
public class PuttyPortal : ToggledObject
{
    [SerializeField]
    private Vector2 teleportPoint;
    private AreaTriggerComponent areaTrigger;
    private SpriteRenderer spriteRenderer;
    public readonly EventBroadcaster PlayerTransported = new EventBroadcaster();

    public Vector2 TeleportPoint { get { return teleportPoint; } set { teleportPoint = value; } }

    void Start()
    {
        areaTrigger = GetComponent<AreaTriggerComponent>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Show portal if active
        spriteRenderer.enabled = IsActive;

        areaTrigger.TriggerEnterEvent.AddListener((data) =>
        {
            CollisionHandler.TriggerEventArguments triggerData = (CollisionHandler.TriggerEventArguments)data;
            if (IsActive)
            {
                // TeleportPoint is added to the world position as it is, ignoring the portal's
                // rotation and scale; a portal at (3, 0) with TeleportPoint (0, 5) sends the
                // player to (3, 5).
                Vector3 newPos = transform.position + (Vector3)TeleportPoint;
                PlayerData player = triggerData.BlobCollision.PlayerData;
                player.Transform.position = newPos;
                // Moves the jelly sprite to the same spot, together with the transform.
                player.GraphicsData.JellySprite.JellySprite.SetPosition(newPos, true);

                PlayerTransported.Broadcast(player);
            }
        });
    }

    protected override void OnActiveChanged(bool previousActiveState)
    {
        // spriteRenderer is null before Start runs, which can happen when a PuttyPortalPair sets
        // IsActive first; Start then applies the current state itself.
        if (spriteRenderer != null)
            spriteRenderer.enabled = IsActive;
    }
}
