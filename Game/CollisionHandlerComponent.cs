/*
 * Forwards the six Unity 2D collision and trigger callbacks of its game object to a
 * CollisionHandler for that object.
 */
using UnityEngine;

[DocumentationNotRequired]
public class CollisionHandlerComponent : MonoBehaviour {

	private CollisionHandler collisionHandler;

	public CollisionHandler CollisionHandler {
		get {
			// The handler is created on first access rather than in Awake or Start, so other
			// components can fetch it and subscribe to its events before any callback arrives.
			if(collisionHandler == null) {
				collisionHandler = new CollisionHandler(gameObject);
			}
			return collisionHandler;
		}
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		CollisionHandler.OnCollisionEnter(collision);
	}

	private void OnCollisionStay2D(Collision2D collision) {
		CollisionHandler.OnCollisionStay(collision);
	}

	private void OnCollisionExit2D(Collision2D collision) {
		CollisionHandler.OnCollisionExit(collision);
	}

	private void OnTriggerEnter2D(Collider2D collider) {
		CollisionHandler.OnTriggerEnter(collider);
	}

	private void OnTriggerStay2D(Collider2D collider) {
		CollisionHandler.OnTriggerStay(collider);
	}

	private void OnTriggerExit2D(Collider2D collider) {
		CollisionHandler.OnTriggerExit(collider);
	}
}
