/*
 * Reports the emotion active for either player whenever the two players are farther apart than
 * TriggerDistance.
 */
using UnityEngine;

public class PlayerDistanceIdleEmotion : IdleEmotion {

	[SerializeField]
	[Tooltip("The required distance between the players before the emotion is activated")]
	public float TriggerDistance;

	public override bool IsActive(PlayerState state) {
		return PlayerInfo.Instance.PlayerDistance > TriggerDistance;
	}
}
