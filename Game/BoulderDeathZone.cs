/*
 * Destroys any object carrying a Boulder component that touches this collider, whether it arrives
 * as a solid collision or a trigger overlap.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class BoulderDeathZone : MonoBehaviour {

    private void OnCollisionEnter2D(Collision2D collision) {
        CheckDestroyCollision(collision.collider.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        CheckDestroyCollision(collider.gameObject);
    }

    private void CheckDestroyCollision(GameObject collider) {
        if (collider.GetComponent<Boulder>() != null) {
            Destroy(collider);
        }
    }
}
