/*
 * Tracks whether a player is stuck to a surface: sticking locks the player's physics position and
 * broadcasts PlayerStuck, and unsticking releases the lock and broadcasts PlayerUnStuck. The
 * Rigidbody2D overload refuses while re-sticking is blocked or the trampoline is active; otherwise
 * it records the surface and adds a short vibration. The layer overload sticks unconditionally,
 * with a null surface and no vibration. Unsticking leaves StuckSurface and LastStuckTime
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StuckController
{
	/// <summary>
	/// Event payload carrying the stuck surface under the "Surface" key, typed as Rigidbody2D.
	/// </summary>
	public class StuckEventArguments : GenericEventArguments
	{
		public const string SurfaceName = "Surface";

		public StuckEventArguments(Rigidbody2D surface)
		{
			SetArgument("Surface", surface);
		}

		public override Dictionary<string, System.Type> GetValidArguments()
		{
			return new Dictionary<string, System.Type>
			{
				{
					"Surface",
					typeof(Rigidbody2D)
				}
			};
		}
	}

	private const float STICK_DISTANCE = 1f;

	private PlayerData playerData;

	public readonly EventBroadcaster PlayerStuck = new EventBroadcaster();

	public readonly EventBroadcaster PlayerUnStuck = new EventBroadcaster();

	private bool stuck;

	private bool preventRestick;

	public bool CurrentlyStuck
	{
		get
		{
			return stuck;
		}
	}

	public float LastStuckTime { get; private set; }

	public GameObject StuckSurface { get; private set; }

	public StuckController(PlayerData playerData)
	{
		this.playerData = playerData;
	}

	public void StickPlayer(Rigidbody2D surface)
	{
		if (!preventRestick && !playerData.MovementData.TrampolineController.TrampolineActive)
		{
			playerData.PhysicsData.PositionLocked = true;
			stuck = true;
			// Real time since startup keeps advancing even when time scale is changed.
			LastStuckTime = Time.realtimeSinceStartup;
			StuckSurface = surface.gameObject;
			PlayerStuck.Broadcast(new StuckEventArguments(surface));
			SwitchVibrationEvent toAdd = SwitchVibrationEvent.Create(0.3f, 0f, 0.1f, SwitchVibrationEvent.DropoffType.Linear, false, null);
			// While merged, the vibration is added without a player argument; otherwise it targets
			// this player.
			if (playerData.State.MergedToOtherPlayer)
			{
				SwitchVibrationController.Instance.AddEvent(toAdd);
			}
			else
			{
				SwitchVibrationController.Instance.AddEvent(playerData, toAdd);
			}
		}
	}

	public void StickPlayer(int layer)
	{
		playerData.PhysicsData.PositionLocked = true;
		stuck = true;
		LastStuckTime = Time.realtimeSinceStartup;
		PlayerStuck.Broadcast(new StuckEventArguments(null));
	}

	public void UnStickPlayer()
	{
		playerData.PhysicsData.PositionLocked = false;
		stuck = false;
		PlayerUnStuck.Broadcast();
	}

	private IEnumerator WaitBeforeRestick()
	{
		preventRestick = true;
		yield return new WaitForSeconds(0.1f);
		preventRestick = false;
	}
}
