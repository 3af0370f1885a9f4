/*
 * Turns a trampoline in deep water into a pin drop. Every fifth frame, a player in water with the
 * trampoline state who is not close to the surface gets the pin drop activated and the trampoline
 * deactivated. While the pin drop is active, each Update adds a constant downward force until the
 * player leaves the water.
 */
using UnityEngine;

public class WaterPinDropController
{
	private PlayerData player;

	public bool PinDropActive { get; private set; }

	public readonly EventBroadcaster PinDropActivated = new EventBroadcaster();

	public readonly EventBroadcaster PinDropDeactivated = new EventBroadcaster();

	public WaterPinDropController(PlayerData player)
	{
		this.player = player;
	}

	public void Update()
	{
		if (Time.frameCount % 5 == 0 && player.State.InWater && player.State.Trampoline && !player.MovementData.WaterzoneState.CloseToSurface)
		{
			ActivatePinDrop();
			player.MovementData.TrampolineController.DeactivateTrampoline();
		}
		if (PinDropActive)
		{
			// Leaving water ends the drop.
			if (!player.State.InWater)
			{
				DeactivatePinDrop();
			}
			else
			{
				player.PhysicsData.AddForce(Vector2.down * player.MovementData.MovementParameters.water.WaterPinDropStrength);
			}
		}
	}

	/// <summary>
	/// ActivatePinDrop broadcasts on every call, even when the drop is already active.
	/// DeactivatePinDrop broadcasts only if the drop was active.
	/// </summary>
	public void ActivatePinDrop()
	{
		PinDropActive = true;
		PinDropActivated.Broadcast();
	}

	public void DeactivatePinDrop()
	{
		if (PinDropActive)
		{
			PinDropDeactivated.Broadcast();
		}
		PinDropActive = false;
	}
}
