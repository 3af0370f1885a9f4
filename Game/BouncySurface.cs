/*
 * Bounces whatever touches this object. Blob collisions launch the player through the required
 * JumpTrigger, and 2D physics collisions launch objects that carry a BounceableObject, scaled by
 * standardBodyForceScale. Each bounce then broadcasts OnBounce.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/bouncy-surface")]
[RequireComponent(typeof(JumpTrigger))]
public class BouncySurface : MonoBehaviour {
    private JumpTrigger jumpTrigger;

    [SerializeField, Tooltip("Extra force scale to apply when boucing standard rigid bodies")]
    private float standardBodyForceScale = 1;

    public readonly EventBroadcaster OnBounce = new EventBroadcaster();

    // Use this for initialization
    void Start() {
        jumpTrigger = GetComponent<JumpTrigger>();
    }

    void OnBlobCollisionEnter(BlobCollision collision) {
        // The colliding player is assigned to the trigger before it activates, so the jump targets
        // that player.
        jumpTrigger.Player = collision.PlayerData.GameObject;
        jumpTrigger.ActivateJump();

        OnBounce.Broadcast();
    }

    void OnCollisionEnter2D(Collision2D collision) {
        BounceableObject bounceableObject = collision.collider.gameObject.GetComponent<BounceableObject>();

        // Colliders without a BounceableObject are ignored and raise no OnBounce.
        if(bounceableObject != null) {
            jumpTrigger.ActivateJumpForRigidBody(bounceableObject.BouncyRigidBody, standardBodyForceScale);
            OnBounce.Broadcast();
        }
    }
}
