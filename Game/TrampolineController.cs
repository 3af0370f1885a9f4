/*
 * Manages a player's trampoline form. Activation enables the trampoline collider and tilts the
 * player to the ground angle; deactivation undoes both and blocks reactivation for 0.2 s. Both
 * state changes broadcast an event and add a short vibration for this player. While active,
 * another player whose position is above this one, or less than half a unit below it, is bounced
 * upward, with 0.2 s guards against repeat bounces. The bounced player's own controller then runs
 * the hover routine.
 */
using System.Collections;
using UnityEngine;

public class TrampolineController
{
	private float trampolineActivatedTime;

	private float trampolineBounceTime;

	private PlayerData player;

	private float STRETCH_BLOB_FORCE = 200f;

	private float TRAMPOLINE_JELLY_STIFFNESS = 2f;

	private bool onCooldown;

	public bool TrampolineActive { get; private set; }

	public readonly EventBroadcaster TrampolineActivated = new EventBroadcaster();

	public readonly EventBroadcaster TrampolineDeactivated = new EventBroadcaster();

	public readonly EventBroadcaster TrampolineForceApplied = new EventBroadcaster();

	public TrampolineController(PlayerData player)
	{
		this.player = player;
	}

	public void ActivateTrampoline()
	{
		// Activation is refused while already active, during the post-deactivation cooldown, or
		// when the player is dead.
		if (!TrampolineActive && !onCooldown && !player.State.Dead)
		{
			TrampolineActive = true;
			player.PhysicsData.TrampolineCollider.enabled = true;
			Vector3 eulerAngles = player.Transform.eulerAngles;
			eulerAngles.z = player.MovementData.GroundDetector.GroundAngle;
			player.Transform.eulerAngles = eulerAngles;
			trampolineActivatedTime = Time.realtimeSinceStartup;
			TrampolineActivated.Broadcast();
			SwitchVibrationController.Instance.AddEvent(player, SwitchVibrationEvent.Create(0.2f, 0f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, null));
			if (FileLogger.LoggingActive)
			{
				FileLogger.Log("trampoline activated", player.GameObject.name + ":" + player.Transform.position);
			}
		}
	}

	public void DeactivateTrampoline()
	{
		if (TrampolineActive)
		{
			TrampolineActive = false;
			player.PhysicsData.TrampolineCollider.enabled = false;
			// Rotation returns to zero, not to the angle held before activation.
			player.Transform.eulerAngles = Vector3.zero;
			TrampolineDeactivated.Broadcast();
			SwitchVibrationController.Instance.AddEvent(player, SwitchVibrationEvent.Create(0.2f, 0f, 0.1f, SwitchVibrationEvent.DropoffType.None, false, null));
			if (FileLogger.LoggingActive)
			{
				FileLogger.Log("trampoline deactivated", player.GameObject.name + ":" + player.Transform.position);
			}
			// The cooldown runs on LifetimeManager because this plain class cannot start
			// coroutines itself.
			LifetimeManager.Instance.StartCoroutine(DeactivationCooldown());
		}
	}

	private IEnumerator DeactivationCooldown()
	{
		onCooldown = true;
		yield return new WaitForSeconds(0.2f);
		onCooldown = false;
	}

	public void OnBlobCollisionEnter(BlobCollision collision)
	{
		if (TrampolineActive)
		{
			PlayerData playerData = collision.PlayerData;
			// Skips the bounce if the colliding player's own trampoline bounced someone within 0.2
			// s, or if this one did.
			if (playerData != null && Time.time - playerData.MovementData.TrampolineController.trampolineBounceTime < 0.2f)
			{
				return;
			}
			if (Time.time - trampolineBounceTime < 0.2f)
			{
				return;
			}
			if (playerData != null && playerData != player && player.Transform.position.y - playerData.Transform.position.y < 0.5f)
			{
				// The vertical velocity is set to the bounciness value, replacing any existing
				// vertical motion rather than adding to it.
				playerData.PhysicsData.SetVerticalVelocity(player.MovementData.MovementParameters.trampoline.TrampolineBounciness);
				trampolineBounceTime = Time.time;
				// The hover runs on the bounced player's controller, so it reads that player's
				// state and parameters.
				LifetimeManager.Instance.StartCoroutine(playerData.MovementData.TrampolineController.TrampolineBounce());
				playerData.MovementData.TrampolineController.TrampolineForceApplied.Broadcast();
				SwitchVibrationController.Instance.AddEvent(SwitchVibrationEventPresets.LongRandomReleaseLowFreq);
			}
		}
	}

	/// <summary>
	/// After 0.3 s, checks each frame until vertical velocity drops below StartHoverSlowSpeed,
	/// ending early on landing or sticking. It then fades gravity scale and vertical velocity to
	/// zero over HoverGravityDisableTime and holds for HoverTime. Finally it fades gravity back to
	/// its starting value over HoverGravityActivateTime.
	/// </summary>
	private IEnumerator TrampolineBounce()
	{
		yield return new WaitForSeconds(0.3f);
		TrampolineParameters trampParams = player.MovementData.MovementParameters.trampoline;
		StandardMovementParameters moveParams = player.MovementData.MovementParameters.standardMovement;
		while (!player.State.OnGround && !player.State.Stuck)
		{
			Vector2 velocity = player.PhysicsData.Velocity;
			if (velocity.y < trampParams.StartHoverSlowSpeed)
			{
				float time = 0f;
				float startingGravity = moveParams.GravityScale;
				while (time < trampParams.HoverGravityDisableTime)
				{
					float timeAmount = Mathf.InverseLerp(0f, trampParams.HoverGravityDisableTime, time);
					float newGravity = Mathf.Lerp(startingGravity, 0f, timeAmount);
					moveParams.GravityScale = newGravity;
					// The fraction grows while the base is the current velocity, so the decay
					// compounds. At the halfway point, for example, the remaining velocity is
					// halved again.
					float newVeloctiy = Mathf.Lerp(player.PhysicsData.Velocity.y, 0f, timeAmount);
					player.PhysicsData.SetVerticalVelocity(newVeloctiy);
					time += Time.deltaTime;
					yield return null;
				}
				moveParams.GravityScale = 0f;
				player.PhysicsData.SetVerticalVelocity(0f);
				yield return new WaitForSeconds(trampParams.HoverTime);
				time = 0f;
				while (time < trampParams.HoverGravityActivateTime)
				{
					float newGravity = Mathf.Lerp(0f, startingGravity, Mathf.InverseLerp(0f, trampParams.HoverGravityActivateTime, time));
					moveParams.GravityScale = newGravity;
					time += Time.deltaTime;
					yield return null;
				}
				moveParams.GravityScale = startingGravity;
				break;
			}
			yield return null;
		}
	}
}
