/*
 * Returns a falling object to the position it had at Start, reactivates it, zeroes its Rigidbody2D
 * velocity and sets its FallingObjectComponent inactive whenever a checkpoint reset runs.
 */
using UnityEngine;

[RequireComponent(typeof(FallingObjectComponent))]
public class ResetFallingObjectComponent : RespawnResettable {
    private FallingObjectComponent fallingObj;
    private Rigidbody2D body;

    private Vector3 startPos;

    public override void ResetObject() {
        transform.position = startPos;
        gameObject.SetActive(true);
        body.velocity = Vector2.zero;
        fallingObj.IsActive = false;
    }

    private void Start() {
        fallingObj = GetComponent<FallingObjectComponent>();
        body = GetComponent<Rigidbody2D>();
        startPos = transform.position;
    }
}
