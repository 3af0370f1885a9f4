/*
 * Builds a child object on a chosen physics layer that carries a trigger copy of the parent's 2D
 * collider. A listener component on the child relays its trigger callbacks, which are turned into
 * events: plain enter and exit for non-player objects, and enter, exit and stay carrying a
 * PlayerEventArguments for players.
 */
using UnityEngine;

public class MultiLayerCollisionTriggerDetector {

	public readonly EventBroadcaster TriggerEnter = new EventBroadcaster();
	public readonly EventBroadcaster TriggerExit = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerStay = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerEnter = new EventBroadcaster();
	public readonly EventBroadcaster PlayerTriggerExit = new EventBroadcaster();

	public MultiLayerCollisionTriggerDetector(GameObject parent, int layer) {
		GameObject child = new GameObject(parent.name + " trigger detector");
		if(layer < 0 || layer > 31) {
			Debug.Log("bad layer: " + parent.name);
		}
		child.layer = layer;
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;

		// The collider comes from the parent or, failing that, its ancestors; without one, the
		// constructor returns before the listener is added, so Collider stays null and no event
		// fires.
		Collider2D baseDetector = parent.GetComponent<Collider2D>();
		if(baseDetector == null) {
			baseDetector = parent.GetComponentInParent<Collider2D>();
			if(baseDetector == null) {
				Debug.LogError(string.Format("Gameobject {0} is missing a 2d collider which is required by CollisionTriggerDetector", parent.name));
				return;
			}
		}
		Collider2D detector = (Collider2D)ComponentUtilities.CopyComponent(baseDetector, child);
		detector.isTrigger = true;
		Collider = detector;

		// Polygon points and box offset and size are copied explicitly after the generic copy; the
		// copy has the base collider's type, so the matching cast on the base succeeds.
		PolygonCollider2D polyCollider = detector as PolygonCollider2D;
		if(polyCollider != null) {
			PolygonCollider2D otherPolyCollider = baseDetector as PolygonCollider2D;
			polyCollider.points = otherPolyCollider.points;
		}

		BoxCollider2D boxDetector = detector as BoxCollider2D;
		if(boxDetector != null) {
			BoxCollider2D otherBoxCollider = baseDetector as BoxCollider2D;
			boxDetector.offset = otherBoxCollider.offset;
			boxDetector.size = otherBoxCollider.size;
		}

		MultiLayerCollisionTriggerListener listener = child.AddComponent<MultiLayerCollisionTriggerListener>();
		listener.SetCollisionDetector(this);
	}

	public Collider2D Collider {
		get;
		private set;
	}

	public void OnTriggerEnter(Collider2D collider) {
		TriggerEnter.Broadcast(null);
	}

	public void OnTriggerExit(Collider2D collider) {
		TriggerExit.Broadcast(null);
	}
	
	public void OnPlayerTriggerEnter(PlayerData player) {
		PlayerTriggerEnter.Broadcast(new PlayerEventArguments(player));
	}
	
	public void OnPlayerTriggerExit(PlayerData player) {
		PlayerTriggerExit.Broadcast(new PlayerEventArguments(player));
	}

	public void OnPlayerTriggerStay(PlayerData player) {
		PlayerTriggerStay.Broadcast(new PlayerEventArguments(player));
	}
}
