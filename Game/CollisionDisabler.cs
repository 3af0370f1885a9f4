/*
 * Switches a 2D collider off for a given time, then back on in the first Update after the delay
 * when neither player's position is inside the collider's stored bounds.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[LinkedDocumentation("https://docs.example/collision-disabler")]
public class CollisionDisabler : MonoBehaviour {

	private Collider2D collider;
	private bool reEnableCollider;
	private Bounds colliderBounds;

	public void DisableCollider(float time) {
		// Bounds are saved only while the collider is on, so a repeat call during a disable keeps
		// the first bounds.
		if(collider.enabled) {
			colliderBounds = collider.bounds;
		}
		collider.enabled = false;
		reEnableCollider = false;
		LifetimeManager.Instance.DelayedCallback(time, () => {
			reEnableCollider = true;
		});
	}

	private void Start() {
		collider = GetComponent<Collider2D>();
	}

	private void Update() {
		if(reEnableCollider && !collider.isActiveAndEnabled && !AnyPlayerInBounds()) {
			collider.enabled = true;
		}
	}

	private bool AnyPlayerInBounds() {
		return PlayerInBounds(PlayerInfo.Instance.PlayerOneData) || PlayerInBounds(PlayerInfo.Instance.PlayerTwoData);
	}

	private bool PlayerInBounds(PlayerData player) {
		return colliderBounds.Contains(player.Transform.position);
	}

}
