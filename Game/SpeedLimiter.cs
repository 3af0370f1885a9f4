/*
 * Clamps and damps one player's velocity on each physics step according to the player's movement
 * state. FixedUpdate tests the states in a fixed priority order (merged in water, air, trampoline
 * float, swing, ground, grounded trampoline) and applies only the first one that matches. A
 * matching state whose slowdown is disabled still blocks the later ones. LimitVelocity rescales
 * speed to a cap, and SlowDown pushes against the current motion. Slingshot, fling and DisableTime
 * set flags that suspend some rules, and delayed callbacks later clear those flags.
 */
using UnityEngine;

public class SpeedLimiter
{
	private enum SlowDirection
	{
		BOTH,
		VERTICAL,
		HORIZONTAL
	}

	private const float SLING_TIME_THRESHOLD = 1f;

	private const float FLING_TIME_THRESHOLD = 0.5f;

	private const float CHANGE_SLOWDOWN_FORCE_DIRECTION_COOLDOWN = 0.1f;

	private PlayerData player;

	private bool playerRecentlySlingshot;

	private bool playerRecentlyFlung;

	private bool lastLimitPositive;

	private bool changeDirectionCooldown;

	private Coroutine disableCoroutine;

	public bool DisableGroundSlowdown { get; set; }

	public bool DisableAirSlowdown { get; set; }

	public SpeedLimiter(PlayerData player)
	{
		this.player = player;
		// Both the slingshot event and PlayerFlinged set the one-second slingshot flag. The
		// FlingController's PlayerFlung sets the separate half-second fling flag.
		player.MovementData.MovementEvents.Slingshot.AddListener(OnPlayerSlingshot);
		player.MovementData.MovementEvents.PlayerFlinged.AddListener(OnPlayerSlingshot);
		// Landing clears the slingshot flag before its timer runs out.
		player.MovementData.GroundDetector.HitGroundEvent.AddListener(delegate()
		{
			playerRecentlySlingshot = false;
		});
		player.MovementData.FlingController.PlayerFlung.AddListener(OnPlayerFling);
	}

	public void DisableTime(float time)
	{
		// Suppresses both slowdowns for time seconds. A second call cancels the pending restore,
		// so the latest call's delay wins. For example, DisableTime(2) followed one second later
		// by DisableTime(0.5) re-enables them after 0.5 more seconds.
		DisableAirSlowdown = (DisableGroundSlowdown = true);
		if (disableCoroutine != null)
		{
			LifetimeManager.Instance.StopCoroutine(disableCoroutine);
		}
		disableCoroutine = LifetimeManager.Instance.DelayedCallback(time, delegate
		{
			DisableAirSlowdown = (DisableGroundSlowdown = false);
			disableCoroutine = null;
		});
	}

	public void FixedUpdate()
	{
		// Air and float deceleration shrink as horizontal stick input grows. For example, thumb x
		// of 0.25 gives 0.75 of the rate, and full input gives none.
		float num = 1f - Mathf.Abs(player.MovementData.ThumbDirection.x);
		if (LimitMergedWaterSpeed())
		{
			LimitVelocity(player.MovementData.MovementParameters.airControl.MaxAirMovementSpeed, SlowDirection.BOTH);
		}
		else if (LimitAirSpeed())
		{
			if (!DisableAirSlowdown)
			{
				LimitVelocity(player.MovementData.MovementParameters.airControl.MaxAirMovementSpeed, SlowDirection.HORIZONTAL);
				SlowDown(num * player.MovementData.MovementParameters.airControl.AirDeccelerationRate, SlowDirection.HORIZONTAL);
			}
		}
		else if (LimitAirFloatSpeed())
		{
			LimitVelocity(player.MovementData.MovementParameters.floatControl.MaxFloatSpeed, SlowDirection.BOTH);
			SlowDown(num * player.MovementData.MovementParameters.floatControl.FloatDeccelerationRate, SlowDirection.BOTH);
		}
		else if (LimitSwingSpeed())
		{
			SlowDown(player.MovementData.MovementParameters.swing.SwingDeccelerationRate, SlowDirection.BOTH);
			LimitVelocity(player.MovementData.MovementParameters.swing.SwingMaxSpeed, SlowDirection.BOTH);
		}
		else if (LimitGroundSpeed())
		{
			if (!DisableGroundSlowdown)
			{
				// Above a small stick dead zone the speed is capped at walking speed, or at
				// quicksand speed on quicksand. Otherwise the player is braked.
				if (Mathf.Abs(player.MovementData.ThumbDirection.x) > 0.1f)
				{
					float num2 = (!player.State.OnQuicksand) ? player.MovementData.MovementParameters.standardMovement.MaxWalkingSpeed : player.MovementData.MovementParameters.standardMovement.MaxQuicksandWalkingSpeed;
					LimitVelocity(num2, SlowDirection.HORIZONTAL);
				}
				else
				{
					SlowDown(player.MovementData.MovementParameters.standardMovement.WalkingDeccelerationRate, SlowDirection.HORIZONTAL);
				}
			}
		}
		else if (LimitTrampolineSpeed() && !DisableGroundSlowdown)
		{
			// LimitVelocity with a cap of 0 sets horizontal velocity to zero whenever the player
			// is moving at all.
			LimitVelocity(0f, SlowDirection.HORIZONTAL);
		}
	}

	private bool LimitAirSpeed()
	{
		// Air limiting is skipped right after a slingshot or fling, while the shared slingshot is
		// contracting, and while swinging.
		return player.State.InAir && !playerRecentlySlingshot && !playerRecentlyFlung && PlayerInfo.Instance.SlingshotController.CurrentState != SlingshotController.SlingshotState.Contracting && !player.State.Swinging;
	}

	public bool LimitMergedWaterSpeed()
	{
		return player.State.InWater && player.State.MergedToOtherPlayer;
	}

	private bool LimitAirFloatSpeed()
	{
		return player.State.InAir && player.State.InAirEmitter && player.State.Trampoline;
	}

	private bool LimitSwingSpeed()
	{
		return player.State.Swinging;
	}

	private bool LimitGroundSpeed()
	{
		// Ground limiting is skipped just after a jump, after a recent slingshot, on a trampoline,
		// and while merged in water, which the first branch handles.
		return player.State.OnGround && !player.MovementData.JumpController.JustJumped && !playerRecentlySlingshot && !player.State.Trampoline && (!player.State.InWater || !player.State.MergedToOtherPlayer);
	}

	private bool LimitTrampolineSpeed()
	{
		return player.State.OnGround && player.State.Trampoline;
	}

	private void SlowDown(float amount, SlowDirection slowDirection)
	{
		// Builds a force of length amount opposite to the velocity, then zeroes the axis that is
		// not being slowed. The force is applied only above speed 0.5, and only when its
		// horizontal sign matches lastLimitPositive. lastLimitPositive follows the new sign at
		// most once per 0.1 s, so when the brake direction flips it is skipped for that step.
		Vector2 normalized = player.PhysicsData.Velocity;
		Vector2 vector = -normalized.normalized * amount;
		if (slowDirection == SlowDirection.HORIZONTAL)
		{
			vector.y = 0f;
		}
		else if (slowDirection == SlowDirection.VERTICAL)
		{
			vector.x = 0f;
		}
		if (player.PhysicsData.Velocity.magnitude > 0.5f && ((lastLimitPositive && vector.x > 0f) || (!lastLimitPositive && vector.x < 0f)))
		{
			player.PhysicsData.AddForce(vector);
		}
		bool flag = vector.x > 0f;
		if (flag != lastLimitPositive && !changeDirectionCooldown)
		{
			lastLimitPositive = flag;
			changeDirectionCooldown = true;
			LifetimeManager.Instance.DelayedCallback(0.1f, delegate
			{
				changeDirectionCooldown = false;
			});
		}
	}

	private void LimitVelocity(float maxSpeed, SlowDirection slowDirection)
	{
		// Rescales the velocity to maxSpeed keeping its direction, then writes back only the
		// chosen axis. For example, (6,8) with a cap of 5 becomes (3,4), and HORIZONTAL sets only
		// x to 3, leaving y at 8.
		if (player.PhysicsData.Velocity.magnitude > maxSpeed)
		{
			Vector2 vector = player.PhysicsData.Velocity.normalized * maxSpeed;
			if (slowDirection == SlowDirection.HORIZONTAL)
			{
				player.PhysicsData.SetHorizontalVelocity(vector.x);
			}
			if (slowDirection == SlowDirection.VERTICAL)
			{
				player.PhysicsData.SetVerticalVelocity(vector.y);
			}
			if (slowDirection == SlowDirection.BOTH)
			{
				player.PhysicsData.SetVelocity(vector);
			}
		}
	}

	private void OnPlayerSlingshot()
	{
		playerRecentlySlingshot = true;
		// Each event starts its own timer without cancelling earlier ones, so an older timer can
		// clear the flag sooner than one second after the latest event.
		LifetimeManager.Instance.DelayedCallback(1f, delegate
		{
			playerRecentlySlingshot = false;
		});
	}

	private void OnPlayerFling()
	{
		playerRecentlyFlung = true;
		LifetimeManager.Instance.DelayedCallback(0.5f, delegate
		{
			playerRecentlyFlung = false;
		});
	}
}
