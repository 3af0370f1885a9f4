using UnityEngine;

/// <summary>
/// Sent by a player's CollisionHandler with the OnBlobCollision messages: which player collided,
/// and the engine's collision. The handler reuses one instance, so receivers must not keep it.
/// </summary>
public class BlobCollision
{
    public PlayerData PlayerData { get; set; }

    public Collision2D Collision { get; set; }
}
