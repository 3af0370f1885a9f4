/*
 * Activates while the right stick passes a per-axis threshold.
 */
using UnityEngine;

[System.Serializable]
public class RightThumbstickIdleEmotion : IdleEmotion {
	[SerializeField]
	private Vector2 ThresholdDirection;

	public override bool IsActive(PlayerState state) {
		var dir = state.Player.MovementData.RightThumbDirection;
		// A positive threshold must be exceeded, a negative one undercut, and a zero threshold
		// ignores the axis; (0, -0.5) needs stick y below -0.5.
		bool xThresholdMet = (ThresholdDirection.x > 0 && dir.x > ThresholdDirection.x) ||
			(ThresholdDirection.x < 0 && dir.x < ThresholdDirection.x) ||
			ThresholdDirection.x == 0;
		bool yThresholdMet = (ThresholdDirection.y > 0 && dir.y > ThresholdDirection.y) ||
			(ThresholdDirection.y < 0 && dir.y < ThresholdDirection.y) ||
			ThresholdDirection.y == 0;
		return xThresholdMet && yThresholdMet;
	}
}
