/*
 * Broadcasts StrongCollision with the contact point when the relative velocity along the first
 * contact normal exceeds the threshold.
 */
using UnityEngine;

public class StrongCollisionEventTrigger : MonoBehaviour {

	#region Fields
	[SerializeField, Tooltip("The threshold strength above which an event will be fired")]
	private float strengthThreshold = 10f;

	public readonly EventBroadcaster StrongCollision = new EventBroadcaster();
	#endregion

	#region "--- < MonoBehaviour Functions >---"
	private void OnCollisionEnter2D(Collision2D collision)
	{
		ContactPoint2D contact = collision.contacts[0];
		// Only the normal component counts: relative velocity (3, -12) on normal (0, 1) gives 12,
		// above the default of 10.
		float strength = Mathf.Abs(Vector2.Dot(contact.normal, collision.relativeVelocity));
		if (strength > strengthThreshold)
		{
			StrongCollision.Broadcast(contact.point);
		}
	}
	#endregion
}
