/*
 * Returns the object to its Start position on reset. A Rigidbody2D, if present, has its velocity
 * zeroed and is made non-kinematic, and a BoxRestingPosition, if present, is reset.
 */
using UnityEngine;

public class ResetPosition : RespawnResettable {
    private Vector3 startPos;

    public override void ResetObject() {
        transform.position = startPos;
        var body = GetComponent<Rigidbody2D>();
        if(body != null) {
            body.velocity = Vector2.zero;
            body.isKinematic = false;
        }
        var resting = GetComponent<BoxRestingPosition>();
        if(resting != null) {
            resting.Reset();
        }
    }

    private void Start() {
        startPos = transform.position;
    }
}
