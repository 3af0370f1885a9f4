/*
 * Runs the two-player slingshot as a state machine stepped by FixedUpdate. The state is Inactive
 * until a podium registers while the players are merged, Primed while waiting for a pull-back,
 * Charging while the stretch is held, and Contracting while the merge chain pulls the players
 * together before launch. Merge and split events re-prime or reset it, and SlingshotPodium
 * supplies registration and release. Launch strength comes from the furthest stretch reached while
 * charging, and firing temporarily rewrites the podium's JumpTrigger, activates it and restores
 * it.
 */
using UnityEngine;
using DaltaFen.Helper;

public class SlingshotController
{
    private const float MIN_AIM_X = 0.2f;
    private const float STRETCH_PUSH_DOWN_FORCE = 100f;
    private const float MAX_VIBRATION = 0.6f;

    public enum SlingshotState
    {
        Inactive,
        Primed,
        Charging,
        Contracting
    }

    [System.Serializable]
    public class SlingshotPodiumSettings
    {
        public enum ShootDirection
        {
            Right,
            Left
        }

        [SerializeField]
        [Tooltip("Whether this podium allows players to aim, or if it always shoots them off at a predetermined velocity")]
        public bool AllowAim;

        [SerializeField]
        [Tooltip("Whether the slingshot shoots off to the right or shoots off to the left")]
        public ShootDirection Direction;

        [SerializeField]
        [Tooltip("The minimum strength of the slingshot")]
        public float MinimumSlingshotStrength = 0.2f;

        [SerializeField]
        [Tooltip("The minimum distance the players must stretch apart before the slingshot is activated")]
        public float MinActivateDistance;

        [SerializeField]
        [Tooltip("The distance the player can stretch at which point they will receive the maximum force of the slingshot")]
        public float MaxStrengthDistance;

        [SerializeField]
        [Tooltip("The time the players are required to charge up before being flung")]
        public float ChargeTime = 1;

        [SerializeField]
        [Tooltip("The strength of the merge chain when the players are stretching to slingshot")]
        public float ChainSlingshotStrength;

        [SerializeField]
        [Tooltip("The distance between the players that must be reached by a contracting slingshot before the slingshot activates")]
        public float ContractingSlingshotActivateDistance;

        [SerializeField]
        [Tooltip("The strength of the merge chain when the slingshot is contracting")]
        public float SlingshotContractStrength;
    }

    /// <summary>
    /// Occurs when the players get fired off the other end of the slingshot
    /// </summary>
    public readonly EventBroadcaster PlayersSlingshot = new EventBroadcaster();

    /// <summary>
    /// Occurs when the player starts charging the slingshot
    /// </summary>
    public readonly EventBroadcaster StartCharging = new EventBroadcaster();

    /// <summary>
    /// Occurs when the slingshot charge up is interrupted
    /// </summary>
    public readonly EventBroadcaster ChargeInterrupted = new EventBroadcaster();

    /// <summary>
    /// Occurs when the players are done charging
    /// </summary>
    public readonly EventBroadcaster ChargingComplete = new EventBroadcaster();

    private SlingshotPodium currentPodium;
    private PlayerMergeData mergeData;
    private bool playerPulledBack;
    private float stretchDistance;

    private float chargeTime;
    private float startChargeTime;
    private bool fullySpawnedEffect;
    private ScreenShake.ScreenShakeEvent chargeShake;
    private SwitchVibrationEvent vibrationEvent;

    private float lastStretchX;

    /// <summary>
    /// PlayerInfo.Instance and its MergeData must exist at construction. Re-merging on a registered
    /// podium re-primes; splitting cancels any slingshot and its screen shake, and broadcasts
    /// ChargeInterrupted only when charging was under way.
    /// </summary>
    public SlingshotController()
    {
        mergeData = PlayerInfo.Instance.MergeData;
        mergeData.PlayersMerged.AddListener(() =>
            {
                if (currentPodium != null)
                {
                    SetSlingshotPrimed();
                }
            });

        mergeData.PlayersSplit.AddListener(() =>
            {
                if (CurrentState == SlingshotState.Charging)
                {
                    ChargeInterrupted.Broadcast();
                }
                CurrentState = SlingshotState.Inactive;
                stretchDistance = 0;
                FullyExtended = false;

                ScreenShake.Instance.CancelEvent(chargeShake);
                chargeShake = null;
            });

        CurrentState = SlingshotState.Inactive;
    }

    public SlingshotState CurrentState
    {
        get;
        private set;
    }

    public PlayerData AimingPlayer
    {
        get
        {
            if (currentPodium == null)
            {
                return null;
            }

            return currentPodium.HoldingPlayer;
        }
    }

    /// <summary>
    /// Dereferences currentPodium, so it is only valid while a podium is registered; any
    /// non-Inactive state implies one is.
    /// </summary>
    public SlingshotPodiumSettings CurrentSettings
    {
        get
        {
            return currentPodium.SlingshotSettings;
        }
    }

    public Vector3 PodiumPosition
    {
        get
        {
            return currentPodium.transform.position;
        }
    }

    /// <summary>
    /// The player not held by the podium; this also needs a registered podium.
    /// </summary>
    public PlayerData StretchingPlayer
    {
        get
        {
            return PlayerInfo.Instance.GetOtherPlayerData(currentPodium.HoldingPlayer);
        }
    }

    public bool FullyExtended
    {
        get;
        private set;
    }

    /// <summary>
    /// Fraction of the required charge time elapsed; it keeps growing past 1 while the stretch is
    /// held, e.g. 1.5 seconds on a 1 second charge gives 1.5.
    /// </summary>
    public float ChargeAmount
    {
        get
        {
            return chargeTime / CurrentSettings.ChargeTime;
        }
    }

    public bool FullyCharged
    {
        get;
        private set;
    }

    private bool SlingshotLeftToRight
    {
        get
        {
            Vector3 stretcherPosition = StretchingPlayer.Transform.position;
            return stretcherPosition.x < AimingPlayer.Transform.position.x;
        }
    }


    /// <summary>
    /// Primes only if the players are already merged; otherwise the merge listener primes later.
    /// </summary>
    public void RegisterSlingshotPodiumReached(SlingshotPodium podium)
    {
        currentPodium = podium;
        SetSlingshotPrimed();
    }

    /// <summary>
    /// Called from SlingshotPodium.ReleasePlayer; after this, CurrentSettings, PodiumPosition and
    /// StretchingPlayer must not be read.
    /// </summary>
    public void DeregisterSlingshotPodium()
    {
        currentPodium = null;
        CurrentState = SlingshotState.Inactive;
        stretchDistance = 0;
    }
    
    public void FixedUpdate()
    {
        switch(CurrentState)
        {
            case SlingshotState.Primed:
                {
                    UpdatePrimedSlingshot();
                    break;
                }
            case SlingshotState.Charging:
                {
                    UpdateChargingSlingshot();
                    break;
                }
            case SlingshotState.Contracting:
                {
                    UpdateContractingSlingshot();
                    break;
                }
        }
    }

    /// <summary>
    /// Launch speed is the podium's jump speed times GetStrengthFactor. Example: speed 10, minimum
    /// 0.2, distances 2 to 6 and a stretch of 4 give a factor of 0.6 and a strength of 6.
    /// </summary>
    public float GetCurrentSlingshotStrength()
    {
        if(CurrentState == SlingshotState.Inactive)
        {
            return 0;
        }

        return currentPodium.JumpTrigger.JumpVelocity.magnitude * GetStrengthFactor();
    }

    /// <summary>
    /// With the stick near center, the aim defaults to 45 degrees upward in the podium's shoot
    /// direction.
    /// </summary>
    public Vector2 GetCurrentAim()
    {
        Vector2 rawAim = AimingPlayer.MovementData.ThumbDirection;
        if(rawAim.magnitude < 0.1f)
        {
            if(CurrentSettings.Direction == SlingshotPodiumSettings.ShootDirection.Left)
            {
                return new Vector2(-1, 1).normalized;
            }
            else
            {
                return new Vector2(1, 1).normalized;
            }
        }

        Vector2 movementDirection = AimingPlayer.MovementData.ThumbDirection.normalized;
        if(CurrentSettings.Direction == SlingshotPodiumSettings.ShootDirection.Right)
        {
            // Forces at least 0.2 of horizontal aim in the shoot direction and never aims
            // downward. The vector is renormalized after clamping. Example: a stick at (-1,0)
            // on a right-shooting podium becomes (0.2,0), then (1,0) at full launch strength.
            movementDirection.x = Mathf.Max(MIN_AIM_X, movementDirection.x);
        }
        else
        {
            // Mirror of the right case: the x component is forced to at least 0.2 leftward.
            movementDirection.x = Mathf.Min(-MIN_AIM_X, movementDirection.x);
        }
        movementDirection.y = Mathf.Max(movementDirection.y, 0);

        return movementDirection.normalized;
    }

    /// <summary>
    /// Sets the chain to slingshot stiffness at normal merge distance and clears the pull-back,
    /// effect and charge flags. When the players are not merged, nothing changes, including the
    /// state.
    /// </summary>
    private void SetSlingshotPrimed()
    {
        if(PlayerInfo.Instance.PlayersMerged)
        {
            CurrentState = SlingshotState.Primed;
            stretchDistance = 0;
            mergeData.SetChainFrequency(CurrentSettings.ChainSlingshotStrength);
            mergeData.SetChainDistance(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.Distance);
            playerPulledBack = false;
            fullySpawnedEffect = false;
            FullyCharged = false;
            mergeData.ActiveChainRenderer.SetParticleSystemCoverage(0);
        }
    }

    /// <summary>
    /// The vibration starts at zero amplitude and lasts while the state stays Charging;
    /// UpdateChargingSlingshot raises it. lastStretchX seeds the reversal check.
    /// </summary>
    private void SetSlingshotCharging()
    {
        CurrentState = SlingshotState.Charging;
        chargeTime = 0;
        startChargeTime = Time.time;
        mergeData.ActiveChainRenderer.SetParticlesColour(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.ChargingParticlesColour);
        FullyCharged = false;

        chargeShake = null;

        lastStretchX = StretchingPlayer.Transform.position.x;

        vibrationEvent = SwitchVibrationEvent.Create(0, 0, true, 
            () => { return CurrentState == SlingshotState.Charging; });

        SwitchVibrationController.Instance.AddEvent(vibrationEvent);

        StartCharging.Broadcast();
    }

    /// <summary>
    /// Unlocks the merge and sets the chain target distance to zero with contract stiffness so the
    /// chain pulls the players together; UpdateContractingSlingshot fires once they are close
    /// enough.
    /// </summary>
    private void SetSlingshotContracting()
    {
        playerPulledBack = false;
        CurrentState = SlingshotState.Contracting;
        mergeData.LockPlayerMerge(false);
        mergeData.SetChainFrequency(CurrentSettings.SlingshotContractStrength);
        mergeData.SetChainDistance(0);
        mergeData.ActiveChainRenderer.SetParticleSystemCoverage(0);

        ScreenShake.Instance.CancelEvent(chargeShake);
        chargeShake = null;
    }

    /// <summary>
    /// Charging needs the stretching player to have once pushed the stick more than 0.4
    /// horizontally in either direction, plus a distance above MinActivateDistance with the
    /// stretcher left of the holder, whatever the podium's shoot direction.
    /// </summary>
    private void UpdatePrimedSlingshot()
    {
        if (!playerPulledBack)
        {
            if (Mathf.Abs(StretchingPlayer.MovementData.ThumbDirection.x) > 0.4f)
            {
                StretchingPlayer.GameplayData.PlayerEvents.OnSlingshotCharged();
                playerPulledBack = true;
            }
        }

        if (PlayerInfo.Instance.PlayerDistance > CurrentSettings.MinActivateDistance && playerPulledBack)
        {
            Vector3 stretcherPosition = StretchingPlayer.Transform.position;
            if(stretcherPosition.x < AimingPlayer.Transform.position.x)
            {
                SetSlingshotCharging();
            }
        }
    }

    /// <summary>
    /// Each step adds time, records the maximum stretch, pushes the stretcher down and scales the
    /// vibration toward MAX_VIBRATION over ChargeTime. Time.deltaTime inside FixedUpdate returns
    /// the fixed step.
    /// </summary>
    private void UpdateChargingSlingshot()
    {
        chargeTime += Time.deltaTime;
        UpdateStretchDistance();
        FullyCharged = chargeTime > CurrentSettings.ChargeTime;

        mergeData.ActiveChainRenderer.SetParticleSystemCoverage(ChargeAmount);

        StretchingPlayer.PhysicsData.AddForce(Vector2.down * STRETCH_PUSH_DOWN_FORCE);

        vibrationEvent.HighAmplitude = Mathf.InverseLerp(0, CurrentSettings.ChargeTime, chargeTime) * MAX_VIBRATION;

        // Completion effects run once per charge, guarded by fullySpawnedEffect, which
        // SetSlingshotPrimed resets.
        if (FullyCharged && !fullySpawnedEffect)
        {
            PrefabHelper.Instantiate(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.FinishedChargingParticles,
                PlayerInfo.Instance.PlayerCenterPoint);

            fullySpawnedEffect = true;
            mergeData.ActiveChainRenderer.SetParticlesColour(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.ChargedParticlesColour);

            ScreenShake.Instance.AddScreenShakeEvent(MAX_VIBRATION, 0, MAX_VIBRATION, 0.5f, 1, 1, null, 10);

            if (chargeShake == null)
            {
                chargeShake = ScreenShake.Instance.AddScreenShakeEvent(STRETCH_PUSH_DOWN_FORCE, 0, 10, 
                    0.1f * ChargeAmount, 0.1f * ChargeAmount, 0.2f * ChargeAmount);
            }

            ChargingComplete.Broadcast();

            SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.8f, 0, 1, SwitchVibrationEvent.DropoffType.Linear));
        }

        // A rightward move of more than 0.5 units since the previous step counts as a reversal.
        bool stretchReversed = StretchingPlayer.Transform.position.x > lastStretchX + 0.5f;
        lastStretchX = StretchingPlayer.Transform.position.x;

        // Charging lasts only while the stick stays below -0.8 in x, the stretcher does not snap
        // right and stays grounded. A release after full charge starts contraction; an earlier
        // release drops back to Primed and broadcasts ChargeInterrupted.
        if (StretchingPlayer.MovementData.ThumbDirection.x > -0.8f || stretchReversed || 
            !StretchingPlayer.MovementData.GroundDetector.TouchingGround)
        {
            if (FullyCharged)
            {
                SetSlingshotContracting();
            }
            else
            {
                SetSlingshotPrimed();

                ChargeInterrupted.Broadcast();
            }
        }
    }

    /// <summary>
    /// stretchDistance only grows during a charge and is capped at MaxStrengthDistance, so moving
    /// back in keeps the strength already reached. FullyExtended latches once the cap is hit.
    /// </summary>
    private void UpdateStretchDistance()
    {
        float playerDistance = PlayerInfo.Instance.PlayerDistance;

        // Slingshot power is determined by how much the players stretch it
        if (stretchDistance < playerDistance)
        {
            stretchDistance = playerDistance;
            if (stretchDistance > CurrentSettings.MaxStrengthDistance)
            {
                stretchDistance = CurrentSettings.MaxStrengthDistance;
                FullyExtended = true;
            }
        }
    }

    private void UpdateContractingSlingshot()
    {
        // Once the jump has shrunk enough, launch the player
        if (PlayerInfo.Instance.PlayerDistance <= currentPodium.SlingshotSettings.ContractingSlingshotActivateDistance)
        {
            // FireSlingshot releases the podium, which deregisters it, so currentPodium is null
            // after this call.
            FireSlingshot();
            CurrentState = SlingshotState.Inactive;
        }
    }

    /// <summary>
    /// The original velocity and isolation time are saved and restored around ActivateJump, so
    /// aiming affects only this launch, with isolation scaled by the same strength factor.
    /// ReleasePlayer clears currentPodium, so settings and strength are read before it, and the
    /// local trigger reference stays usable afterwards.
    /// </summary>
    private void FireSlingshot()
    {
        JumpTrigger trigger = currentPodium.JumpTrigger;
        Vector2 originalVelocity = trigger.JumpVelocity;
        float originalIsolationTime = trigger.ForceIsolationTime;

        if (CurrentSettings.AllowAim)
        {
            float strength = GetCurrentSlingshotStrength();
            trigger.JumpVelocity = GetCurrentAim() * strength;
            trigger.ForceIsolationTime = originalIsolationTime * GetStrengthFactor();
        }

        FullyExtended = false;

        currentPodium.CollisionDisabler.DisableCollider(trigger.ForceIsolationTime);
        currentPodium.ReleasePlayer();
        mergeData.LockPlayerMerge(false);
        // The players are split before ActivateJump, and the podium forced BothPlayers on its
        // trigger, so each player receives the launch.
        mergeData.SplitPlayers();

        trigger.ActivateJump();

        GameObject explosionParticles = PrefabHelper.Instantiate(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.SlingshotParticles);
        explosionParticles.transform.position = PlayerInfo.Instance.PlayerCenterPoint;

        trigger.JumpVelocity = originalVelocity;
        trigger.ForceIsolationTime = originalIsolationTime;

        PlayersSlingshot.Broadcast();

        SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.8f, 0.4f, 2, SwitchVibrationEvent.DropoffType.Linear, true));
        SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.1f, 0, true));
    }

    /// <summary>
    /// Maps stretchDistance from the activation-to-max range onto MinimumSlingshotStrength..1,
    /// clamped at both ends by InverseLerp and Lerp.
    /// </summary>
    private float GetStrengthFactor()
    {
        return Mathf.Lerp(CurrentSettings.MinimumSlingshotStrength, 1, Mathf.InverseLerp(CurrentSettings.MinActivateDistance, 
            CurrentSettings.MaxStrengthDistance, stretchDistance));
    }
}
