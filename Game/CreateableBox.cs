/*
 * Waits for the "Merge Box Create" animation state to become current, then, once it has played
 * past its end with no transition running, hands the box to physics and removes this component.
 */
using UnityEngine;

public class CreateableBox : MonoBehaviour {
    private bool animationStarted;
    private Animator animator;
    private Rigidbody2D body;

    private void Start() {
        animator = GetComponent<Animator>();
        body = GetComponent<Rigidbody2D>();
    }

    private void Update() {
        if (!animationStarted) {
            animationStarted = animator.GetCurrentAnimatorStateInfo(0).IsName("Merge Box Create");
        } else if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !animator.IsInTransition(0)) {
            body.isKinematic = false;
            Destroy(this);
        }
    }
}
