/*
 * Sets the prompt animator's singleplayer flag; Start caches the Animator, so SetSinglePlayer also
 * works before Start runs.
 */
using UnityEngine;

public class SwitchControllerPrompt : MonoBehaviour
{
	private Animator animator;

	public void SetSinglePlayer(bool singlePlayer)
	{
		Start();
		animator.SetBool("singleplayer", singlePlayer);
	}

	void Start()
	{
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
	}
}
