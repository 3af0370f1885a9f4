/*
 * Sits on the detector's child object and relays its trigger callbacks to the detector: non-player
 * colliders through Unity's trigger events, and players through the OnBlobTrigger messages that a
 * player's CollisionHandler sends to the object it enters.
 */
using UnityEngine;

[LinkedDocumentation("https://drive.example/multi-layer-collision-trigger")]
public class MultiLayerCollisionTriggerListener : MonoBehaviour {
	private MultiLayerCollisionTriggerDetector detector;

	public void SetCollisionDetector(MultiLayerCollisionTriggerDetector detector) {
		this.detector = detector;
	}

	void OnTriggerEnter2D(Collider2D collider) {
		// Players are skipped here because they reach the detector through the OnBlobTrigger
		// messages instead.
		if(!PlayerInfo.Instance.IsPlayerGameObject(collider.gameObject)) {
			detector.OnTriggerEnter(collider);
		}
	}

	void OnTriggerExit2D(Collider2D collider) {
		if(!PlayerInfo.Instance.IsPlayerGameObject(collider.gameObject)) {
			detector.OnTriggerExit(collider);
		}
	}
	
	private void OnBlobTriggerEnter(BlobTriggerCollision collision) {
		detector.OnPlayerTriggerEnter(collision.PlayerData);
	}
	
	private void OnBlobTriggerExit(BlobTriggerCollision collision) {
		detector.OnPlayerTriggerExit(collision.PlayerData);
	}
}
