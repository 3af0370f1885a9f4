/*
 * Holds the player's SpeedLimiter, creating it on first access from this GameObject's PlayerData,
 * and runs it on every physics step except while time scale is zero.
 */
using UnityEngine;

[DocumentationNotRequired]
public class SpeedLimiterComponent : MonoBehaviour
{
	private SpeedLimiter speedLimiter;

	public SpeedLimiter SpeedLimiter
	{
		get
		{
			if (speedLimiter == null)
			{
				speedLimiter = new SpeedLimiter(PlayerInfo.Instance.GetPlayerData(base.gameObject));
			}
			return speedLimiter;
		}
	}

	private void FixedUpdate()
	{
		if (Time.timeScale > 0f)
		{
			SpeedLimiter.FixedUpdate();
		}
	}
}
