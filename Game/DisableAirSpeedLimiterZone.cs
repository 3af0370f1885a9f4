/*
 * Turns off the player's airborne horizontal slowdown while they are inside the attached Zone, and
 * turns it back on when they leave.
 */
using UnityEngine;

[RequireComponent(typeof(Zone))]
public class DisableAirSpeedLimiterZone : MonoBehaviour
{
	private void Start()
	{
		Zone component = GetComponent<Zone>();
		component.ZoneEntered.AddListener(delegate(object data)
		{
			((ZoneEventArguments)data).Player.MovementData.SpeedLimiter.DisableAirSlowdown = true;
		});
		component.ZoneExited.AddListener(delegate(object data)
		{
			((ZoneEventArguments)data).Player.MovementData.SpeedLimiter.DisableAirSlowdown = false;
		});
	}
}
