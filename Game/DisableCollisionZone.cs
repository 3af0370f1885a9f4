/*
 * Turns player-to-player collisions off while the attached Zone is entered and turns them back on
 * later. Start hooks the Zone's entry event, a coroutine marks when disableTime has passed, and
 * Update then restores collisions through the shared PlayerInfo flag.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Zone))]
public class DisableCollisionZone : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The amount of time collisions remain disabled until re-enabled after hitting the zone")]
	private float disableTime = 1f;

	private Coroutine reenableCoroutine;

	private bool reenableCollisions;

	private void Start()
	{
		Zone component = GetComponent<Zone>();
		// Each entry disables collisions and restarts the disableTime countdown.
		component.ZoneEntered.AddListener(delegate()
		{
			PlayerInfo.Instance.PlayerCollisionsDisabled = true;
			// Clearing the flag stops a pending re-enable from an earlier entry from firing before
			// the new countdown ends.
			reenableCollisions = false;
			if (reenableCoroutine != null)
			{
				StopCoroutine(reenableCoroutine);
			}
			reenableCoroutine = StartCoroutine(ReEnableCoroutine());
		});
	}

	private void Update()
	{
		// After the countdown, collisions return only once the players no longer overlap.
		if (reenableCollisions && !PlayerInfo.Instance.PlayersOverlapping)
		{
			reenableCollisions = false;
			PlayerInfo.Instance.PlayerCollisionsDisabled = false;
		}
	}

	private IEnumerator ReEnableCoroutine()
	{
		yield return new WaitForSeconds(disableTime);
		reenableCollisions = true;
		// Nulled so that a later entry does not try to stop a finished countdown.
		reenableCoroutine = null;
	}
}
