using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level object's side of the players' collision messages. Each player's CollisionHandler
/// sends OnBlobCollisionEnter/Exit and OnBlobTriggerEnter to the object it touched; they are
/// broadcast here as events carrying CollisionHandler.CollisionEventArguments or
/// CollisionHandler.TriggerEventArguments.
/// </summary>
public class AreaTriggerComponent : MonoBehaviour
{
    public readonly EventBroadcaster CollisionEnteredEvent = new EventBroadcaster();
    public readonly EventBroadcaster CollisionExitEvent = new EventBroadcaster();
    public readonly EventBroadcaster TriggerEnterEvent = new EventBroadcaster();

    /// <summary>
    /// Fires (without data) each time the second player starts touching while the first still
    /// touches.
    /// </summary>
    public readonly EventBroadcaster BothBlobsCollided = new EventBroadcaster();

    /// <summary>
    /// Reused for every broadcast, like CollisionHandler's own arguments, so listeners must not
    /// keep them past the call.
    /// </summary>
    private CollisionHandler.CollisionEventArguments collisionEvent = new CollisionHandler.CollisionEventArguments();
    private CollisionHandler.TriggerEventArguments triggerEvent = new CollisionHandler.TriggerEventArguments();

    /// <summary>
    /// Open contacts per player. A player's body can touch with several colliders at once, so
    /// contacts are counted rather than flagged.
    /// </summary>
    private Dictionary<PlayerData, int> contacts = new Dictionary<PlayerData, int>();

    private void OnBlobCollisionEnter(BlobCollision collision)
    {
        collisionEvent.BlobCollision = collision;
        CollisionEnteredEvent.Broadcast(collisionEvent);

        int count;
        contacts.TryGetValue(collision.PlayerData, out count);
        contacts[collision.PlayerData] = count + 1;

        // Only a player's first contact can complete the pair.
        if (count == 0 && TouchingPlayers() == 2)
        {
            BothBlobsCollided.Broadcast();
        }
    }

    private void OnBlobCollisionExit(BlobCollision collision)
    {
        collisionEvent.BlobCollision = collision;
        CollisionExitEvent.Broadcast(collisionEvent);

        int count;
        if (contacts.TryGetValue(collision.PlayerData, out count) && count > 0)
        {
            contacts[collision.PlayerData] = count - 1;
        }
    }

    private void OnBlobTriggerEnter(BlobTriggerCollision collision)
    {
        triggerEvent.BlobCollision = collision;
        TriggerEnterEvent.Broadcast(triggerEvent);
    }

    private int TouchingPlayers()
    {
        int players = 0;
        foreach (int count in contacts.Values)
        {
            if (count > 0)
            {
                players++;
            }
        }
        return players;
    }
}
