/*
 * Turns off its own collider on any collision within three frames of being enabled.
 */
using UnityEngine;

public class RockGatePiece : MonoBehaviour
{
	private int enableTime;

	void OnEnable(){
		enableTime = Time.frameCount;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if (Time.frameCount - enableTime < 3) {
			GetComponent<Collider2D>().enabled = false;
		}
	}
}
