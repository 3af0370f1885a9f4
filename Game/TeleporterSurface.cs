/*
 * Sends a colliding player to the linked surface's TeleportLocation and launches them toward that
 * surface's TeleportTarget. Each surface stores its own arrival point and aim point. Reset puts
 * them one and two units below the object.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/teleporter-surface")]
public class TeleporterSurface : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Where the object will teleport to")]
	private Vector2 teleportLocation;

	[SerializeField]
	private TeleporterSurface otherTeleporterSurface;

	[SerializeField]
	[Tooltip("The direction the object will be moving towards after it has teleported")]
	private Vector2 teleportTarget;

	public Vector2 TeleportLocation
	{
		get
		{
			return teleportLocation;
		}
		set
		{
			teleportLocation = value;
		}
	}

	public TeleporterSurface OtherTeleporterSurface
	{
		get
		{
			return otherTeleporterSurface;
		}
	}

	public Vector2 TeleportTarget
	{
		get
		{
			return teleportTarget;
		}
		set
		{
			teleportTarget = value;
		}
	}

	private void Reset()
	{
		teleportLocation = new Vector2(base.transform.position.x, base.transform.position.y - 1f);
		teleportTarget = new Vector2(base.transform.position.x, base.transform.position.y - 2f);
	}

	private void OnBlobCollisionEnter(BlobCollision collision)
	{
		// The argument is the offset from the player's current position to the destination.
		collision.PlayerData.PhysicsData.MovePosition(otherTeleporterSurface.TeleportLocation - (Vector2)collision.PlayerData.Transform.position);
		// Exit velocity is twice the vector from location to target. With the Reset defaults that
		// vector is one unit down, giving (0,-2).
		Vector2 a = otherTeleporterSurface.teleportTarget - otherTeleporterSurface.TeleportLocation;
		collision.PlayerData.PhysicsData.SetVelocity(a * 2f);
	}
}
