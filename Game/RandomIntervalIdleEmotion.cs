/*
 * Switches the emotion on and off at random times, separately for each player.
 */
using System.Collections;
using UnityEngine;

public class RandomIntervalIdleEmotion : IdleEmotion {
	[SerializeField]
	[Tooltip("The min time to wait between emotion trigger")]
	public float waitMinTime;
	[SerializeField]
	[Tooltip("The max time to wait between emotion trigger")]
	public float waitMaxTime;
	[SerializeField]
	[Tooltip("The min time of the actual emation")]
	public float emotionMinTime;
	[SerializeField]
	[Tooltip("The max time of the actual emotion")]
	public float emotionMaxTime;

	private bool playerOneActive;
	private bool playerTwoActive;

	public override void Initialise() {
		// Two independent loops, one per player, run on LifetimeManager.Instance rather than on
		// this object.
		LifetimeManager.Instance.StartCoroutine(EmotionActiveCoroutine(true));
		LifetimeManager.Instance.StartCoroutine(EmotionActiveCoroutine(false));
	}

	public override bool IsActive(PlayerState state) {
		if (state.IsPlayerOne) {
			return playerOneActive;
		}
		else {
			return playerTwoActive;
		}
	}

	private IEnumerator EmotionActiveCoroutine(bool playerOne) {
		while (true) {
			// Each cycle waits a random time between waitMinTime and waitMaxTime, then stays
			// active for a random time between emotionMinTime and emotionMaxTime; with 3–6 and
			// 1–2, a player is active for 1 to 2 seconds after each 3- to 6-second pause.
			yield return new WaitForSeconds(Random.Range(waitMinTime, waitMaxTime));
			if (playerOne) {
				playerOneActive = true;
			}
			else {
				playerTwoActive = true;
			}
			yield return new WaitForSeconds(Random.Range(emotionMinTime, emotionMaxTime));
			if (playerOne) {
				playerOneActive = false;
			}
			else {
				playerTwoActive = false;
			}
		}
	}
}
