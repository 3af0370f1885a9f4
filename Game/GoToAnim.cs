/*
 * Plays the named Animator state at Start, so the object begins in that clip.
 */
using UnityEngine;

public class GoToAnim : MonoBehaviour {

    [SerializeField]
    [Tooltip("Go To this clip straight away")]
    private string clip;

    private Animator animator;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
        animator.Play(clip);
	}
}
