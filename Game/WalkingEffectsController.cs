/*
 * Makes a walking player hop. Once fast ground walking has lasted over 0.3 s, a coroutine applies
 * an upward impulse of 8 every 0.4 s until walking stops or the player jumps. If the other
 * player's hop flag is set, the start is delayed by a time derived from both walk start times.
 * Landing clears WalkingJumpActive, so the flag is set only from a hop until the next landing.
 * Update must be called every frame.
 */
using System.Collections;
using UnityEngine;

public class WalkingEffectsController
{
	private const float WAIT_BEFORE_START_TIME = 0.3f;

	private const float JUMP_TIME = 0.4f;

	private const float JUMP_FORCE = 8f;

	private PlayerData playerData;

	private Coroutine runningJumpRoutine;

	private float startWalkingTime;

	private bool currentlyWalking;

	private bool jumpWarmingUp;

	private bool walking;

	private int lastJumpFrame;

	private WaitForSeconds jumpWaitTime = new WaitForSeconds(0.4f);

	public bool WalkingJumpActive { get; private set; }

	private WalkingEffectsController otherController
	{
		get
		{
			return PlayerInfo.Instance.GetOtherPlayerData(playerData).MovementData.WalkingEffectsController;
		}
	}

	public WalkingEffectsController(PlayerData playerData)
	{
		this.playerData = playerData;
		playerData.MovementData.GroundDetector.HitGroundEvent.AddListener(delegate()
		{
			WalkingJumpActive = false;
		});
		playerData.MovementData.MovementEvents.PlayerJumped.AddListener(StopJumpRoutine);
	}

	public void Update()
	{
		// Walking needs ground contact, extended ground touch, any horizontal input, speed above
		// 6, no fresh jump, ground slowdown enabled, and no quicksand.
		walking = (playerData.State.OnGround && playerData.MovementData.GroundDetector.ExtendedTouchingGround && Mathf.Abs(playerData.MovementData.ThumbDirection.x) > 0f && playerData.PhysicsData.Velocity.magnitude > 6f && !playerData.MovementData.JumpController.JustJumped && !playerData.MovementData.SpeedLimiter.DisableGroundSlowdown && !playerData.State.OnQuicksand);
		if (walking && !currentlyWalking)
		{
			startWalkingTime = Time.time;
		}
		currentlyWalking = walking;
		float num = Time.time - startWalkingTime;
		if (!walking)
		{
			jumpWarmingUp = false;
		}
		// jumpWarmingUp keeps a second delayed start from being scheduled while one is pending.
		// Losing walking clears it, and the callback checks walking again before starting.
		if (walking && runningJumpRoutine == null && !jumpWarmingUp && num > 0.3f)
		{
			if (otherController.WalkingJumpActive)
			{
				jumpWarmingUp = true;
				// For example, walk start times 10.1 and 9.5 give remainders of about 0.1 and 0.3.
				// The delay is then 0.2 + 0.2, about 0.4 s.
				float time = Mathf.Abs(startWalkingTime % 0.4f - otherController.startWalkingTime % 0.4f) + 0.2f;
				LifetimeManager.Instance.DelayedCallback(time, delegate
				{
					if (walking && runningJumpRoutine == null)
					{
						runningJumpRoutine = LifetimeManager.Instance.StartCoroutine(JumpRoutine());
					}
				});
			}
			else
			{
				runningJumpRoutine = LifetimeManager.Instance.StartCoroutine(JumpRoutine());
			}
		}
		else if (!walking && runningJumpRoutine != null)
		{
			StopJumpRoutine();
		}
	}

	private void StopJumpRoutine()
	{
		if (runningJumpRoutine != null)
		{
			LifetimeManager.Instance.StopCoroutine(runningJumpRoutine);
		}
		runningJumpRoutine = null;
		WalkingJumpActive = false;
		jumpWarmingUp = false;
	}

	private IEnumerator JumpRoutine()
	{
		while (true)
		{
			playerData.PhysicsData.AddForce(Vector2.up * 8f, ForceMode2D.Impulse);
			WalkingJumpActive = true;
			// The impulse comes first, so the first hop happens as soon as the routine starts.
			yield return jumpWaitTime;
		}
	}
}
