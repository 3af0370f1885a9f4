using UnityEngine;

/// <summary>
/// Sent by a player's CollisionHandler with the OnBlobTrigger messages: which player touched the
/// trigger, and the other collider. The handler reuses one instance, so receivers must not keep it.
/// </summary>
public class BlobTriggerCollision
{
    public PlayerData PlayerData { get; set; }

    public Collider2D Collider { get; set; }
}
