/*
 * Runs one player's merge mechanics: it extends arms through a MergeArmDispatcher and, when an arm
 * connects, builds a ColliderChain joint to an object or to the other player. The static
 * PlayersCurrentlyMerged flag is shared by both players' controllers. A chain between the players
 * lives in only one of them, so many branches defer to OtherController when this one holds no
 * chain. Update keeps the chain length and rigidity in step with the players' state and
 * auto-extends an arm toward a far-away partner near the camera edge. BreakMergeChain honours a
 * lock and a cooldown, then tries a reaction arm to a nearby target.
 */
using UnityEngine;

public class MergeController
{
    public readonly EventBroadcaster PlayersMerged = new EventBroadcaster();
    public readonly EventBroadcaster PlayersSplit = new EventBroadcaster();

    /// <summary>
    /// Static, so both controllers see the same value; the constructor resets it to false.
    /// </summary>
    public static bool PlayersCurrentlyMerged { get; private set; }

    /// <summary>
    /// Seconds after the later of both controllers' merges during which a player chain cannot be
    /// broken.
    /// </summary>
    private const float UnMergeCooldown = 0.5f;

    /// <summary>
    /// Groups the chain, what it connects to and its renderer so they are set and cleared together.
    /// </summary>
    private struct ColliderChainData
    {
        public ColliderChain colliderChain;
        public MergeTarget mergeTarget;
        public ColliderChainRenderer colliderChainRenderer;
    }

    private PlayerData player;
    private PlayerData otherPlayer;
    private MergeParamters mergeParameters;
    private MergeArmDispatcher mergeArm;
    private ColliderChainData activeColliderChain;

    private bool currentlyTargetingPlayer;
    private bool playerMergeLocked;
    private bool distanceMergeArmActive;
    private LayerMask playerPlatformMask;

    private MergeTarget ownMergeTarget;
    private MergeTarget otherPlayerMergeTarget;

    public MergeController(PlayerData player)
    {
        this.player = player;
        ownMergeTarget = player.GameObject.GetComponent<MergeTarget>();
        otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(player);
        otherPlayerMergeTarget = otherPlayer.GameObject.GetComponent<MergeTarget>();
        mergeParameters = player.MovementData.MovementParameters.merge;
        mergeArm = new MergeArmDispatcher(player);
        // Layers that block a player-to-player merge in the linecast inside MergeWithTarget.
        playerPlatformMask = (1 << LayerMask.NameToLayer("PlayerOnePlatform")
                            | 1 << LayerMask.NameToLayer("PlayerTwoPlatform")
                            | 1 << LayerMask.NameToLayer("Environment")
                            | 1 << LayerMask.NameToLayer("Neutral Platform"));

        PlayersCurrentlyMerged = false;

        // An arm touching its target is the only route from the dispatcher into MergeWithTarget.
        mergeArm.TargetConnected.AddListener((data) => MergeWithTarget((MergeTarget)data));
    }

    public bool PlayerMergeLocked
    {
        get { return playerMergeLocked; }
        set { playerMergeLocked = value; }
    }
    public bool ActiveMergeArm { get { return mergeArm.MergeArmActive; } }
    public MergeArm MergeArm { get { return mergeArm.MergeArm; } }
    /// <summary>
    /// True while merged even when the chain is held by the other controller, so it does not mean
    /// ActiveChain is non-null.
    /// </summary>
    public bool ColliderChainActive { get { return activeColliderChain.colliderChain != null || PlayersCurrentlyMerged; } }
    public float LastMergeTime { get; private set; }
    public ColliderChain ActiveChain
    {
        get { return activeColliderChain.colliderChain; }
    }
    public ColliderChainRenderer ActieChainRenderer
    {
        get { return activeColliderChain.colliderChainRenderer; }

    }
    public bool Swinging
    {
        get { return HasSwingTargetConnection(); }
    }
    public MergeTarget ActiveTarget { get { return CurrentTarget; } }
    public MergeTarget ConnectedTarget { get { return activeColliderChain.mergeTarget; } }
    public GameObject CurrentSwingingAnchor
    {
        get
        {
            if (PlayersCurrentlyMerged)
            {
                if (ColliderChainActive == false)
                {
                    return OtherController.CurrentSwingingAnchor;
                }

                // While merged, the anchor is this player's swinging target if any. Otherwise it
                // is whichever player is stuck, checking this one first, or the other player if
                // that one is swinging; failing that it is null.
                var obj = GetActiveSwingTarget();

                if (obj == null)
                {
                    if (player.State.Stuck)
                    {
                        return player.GameObject;
                    }
                    else if (otherPlayer.State.Stuck || OtherController.Swinging)
                    {
                        return otherPlayer.GameObject;
                    }
                }

                return obj;
            }
            else
            {
                return GetActiveSwingTarget();
            }
        }
    }

    /// <summary>
    /// Null whenever no arm exists, including after the arm has been destroyed.
    /// </summary>
    private MergeTarget CurrentTarget { get { return mergeArm.MergeArmActive ? mergeArm.MergeArm.Target : null; } }
    private MergeController OtherController { get { return otherPlayer.MovementData.MergeController; } }
    private bool CurrentlyAimingOtherPlayer { get { return ActiveTarget != null && ActiveTarget.Owner == otherPlayer; } }

    public void Update()
    {
        // Only the controller holding a chain maintains it each frame.
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ResetAngleJointsAngle();
            ContractMergeChain();
        }

        // Change from swinging physics to proper distance rigid body is the other player started swinging
        if (PlayersCurrentlyMerged && activeColliderChain.mergeTarget == otherPlayerMergeTarget)
        {
            var isActuallySwinging = Swinging || OtherController.Swinging;
            var chain = activeColliderChain.colliderChain;
            var waterActive = PlayerInfo.Instance.MergedWaterController.WaterSnakeActive;

            // Force distance based rigidbody.
            if (waterActive)
            {
                // While the water snake is active the chain stays rigid regardless of swinging.
                // Values are written only on change.
                if (chain.RigidDistance != waterActive)
                {
                    chain.RigidDistance = waterActive;
                }

            }
            // Change it.
            else if (chain.RigidDistance != isActuallySwinging) {
                chain.RigidDistance = isActuallySwinging;
            }
        }

        LongDistanceMergeArm();
    }

    public void ExtendArm(MergeTarget target, bool canUpdateTarget)
    {
        // Any existing arm is removed instantly, so each player has at most one arm.
        RetractArm(true);

        if (target == null)
        {
            // With no explicit target, the nearest valid one is used; if none exists, no arm is
            // created.
            target = GetClosestValidMergeTarget();
        }

        if (target != null)
        {
            mergeArm.ExtendArm(target, canUpdateTarget);
            currentlyTargetingPlayer = target.IsPlayer;
        }
    }

    public MergeTarget GetClosestValidMergeTarget()
    {
        // Player one passes the player-two platform layer and player two passes the player-one
        // layer.
        var layerName = player != PlayerInfo.Instance.PlayerOneData ? "PlayerOnePlatform" : "PlayerTwoPlatform";

        // Passes the targets in use by both controllers. The final flag is true while aiming at or
        // merged with the other player.
        return MergeTarget.GetClosest(
            player.Transform.position,
            layerName, 
            ownMergeTarget, 
            CurrentTarget,
            OtherController.CurrentTarget,
            OtherController.activeColliderChain.mergeTarget,
            player,
            CurrentlyAimingOtherPlayer || PlayersCurrentlyMerged);
    }

    public void RetractArm(bool immediate)
    {
        if (immediate)
            mergeArm.DestroyArm();
        else
            mergeArm.RetractArm();
    }

    // This just breaks the chain.
    public void BreakMergeChain()
    {
        MergeTarget activeTarget = null;

        // A locked player-to-player chain cannot be broken from either side.
        if (playerMergeLocked && activeColliderChain.colliderChain != null && activeColliderChain.mergeTarget == otherPlayerMergeTarget)
        {
            return;
        }

        // Example: a merge at 10.0 s and a break attempt at 10.3 s gives 0.3 < 0.5, so nothing
        // happens.
        if (PlayersCurrentlyMerged && (Time.time - Mathf.Max(LastMergeTime, OtherController.LastMergeTime)) < UnMergeCooldown)
        {
            return;
        }

        if (PlayersCurrentlyMerged && activeColliderChain.colliderChain != null)
        {
            // Fires whenever the players are merged and this controller holds a chain.
            PlayersSplit.Broadcast(null);
        }

        // The player chain sits in the other controller, so the break is forwarded there.
        if (PlayersCurrentlyMerged == true && activeColliderChain.colliderChain == null)
        {
            OtherController.BreakMergeChain();
        }
        else if (activeColliderChain.colliderChain != null)
        {
            activeTarget = activeColliderChain.mergeTarget;
            activeTarget.OnSplit(player);
            RemoveActiveColliderChain();

            if (activeTarget == otherPlayerMergeTarget)
            {
                // The merged flag is cleared only when the removed chain led to the other player.
                PlayersCurrentlyMerged = false;
            }
        }

        // After breaking a chain, immediately jump to another target
        // if one is close by. Broke some level critical puzzle jumps,
        // maybe there's a better place for this.
        if (activeTarget != null)
        {
            // Runs only when this controller actually removed a chain.
            ExtendReactionMergeArm(activeTarget);
        }
    }

    public void SplitPlayers()
    {
        // Routes the break to whichever controller holds the player-to-player chain.
        if (PlayersCurrentlyMerged)
        {
            if (activeColliderChain.colliderChain != null && activeColliderChain.mergeTarget == otherPlayerMergeTarget)
            {
                BreakMergeChain();
            }
            else
            {
                OtherController.BreakMergeChain();
            }
        }
    }

    public void SetChainFrequency(float frequency)
    {
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ChainFrequency = frequency;
        }
    }

    public void ResetChainFrequency()
    {
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ChainFrequency = mergeParameters.MergeChain.Frequency;
        }
    }

    public void SetChainDistance(float distance)
    {
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ChainDistance = distance;
        }
    }

    /// <summary>
    /// Returns 0 when there is no chain.
    /// </summary>
    public float GetChainDistance(int index)
    {
        if (activeColliderChain.colliderChain != null)
        {
            return activeColliderChain.colliderChain.ChainDistance;
        }
        else
        {
            return 0.0f;
        }
    }

    public void ResetChainDistance()
    {
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ChainDistance = mergeParameters.MergeChain.Distance;
        }
    }
    
    private void ContractMergeChain()
    {
        // Don't adjust chain in these situations since slingshot setup could be lost or
        // the character could get stuck
        if (player.State.InSlingshotCup || otherPlayer.State.InSlingshotCup
            || player.State.InWater || player.State.SwingingOnVine)
        {
            return;
        }

        // If grounded and only the player's feet are off the ground, make their chain distance
        // smaller so it's easier to get up again
        var contractChain = false;

        // Both players on solid ground and neither standing on the other.
        if (player.State.Stuck == false && otherPlayer.State.Stuck == false
            && player.State.InAir == false && otherPlayer.State.InAir == false
            && player.MovementData.GroundDetector.OnOtherPlayer == false
            && otherPlayer.MovementData.GroundDetector.OnOtherPlayer == false)
        {
            var chain = activeColliderChain.colliderChain;

            // Applies when duel swinging or when the chain joins the two players' bodies directly,
            // in either order.
            if (player.State.DuelSwinging || ((chain.FirstConnectedBody == player.PhysicsData.RigidBody && chain.SecondConnectedBody == otherPlayer.PhysicsData.RigidBody)
                || (chain.FirstConnectedBody == otherPlayer.PhysicsData.RigidBody && chain.SecondConnectedBody == player.PhysicsData.RigidBody)))
            {
                contractChain = true;

                // Shortens to the current player distance when they are closer than the configured
                // length: configured 3 and players 2 apart gives 2. Player one's parameters are
                // used for both players.
                var distanceToSet = Mathf.Min(PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.Distance,
                                              PlayerInfo.Instance.PlayerDistance);

                if (player.State.DuelSwinging)
                {
                    distanceToSet = PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.merge.MergeChain.DuelSwingDistance;
                    contractChain = false;
                }

                chain.ChainDistance = distanceToSet;
            }
        }

        // When both controllers hold chains while merged, the length is two-thirds of the default,
        // e.g. 3 becomes 2. Otherwise, unless contracted above, the default length is restored.
        if (ColliderChainActive && OtherController.ColliderChainActive 
            && PlayersCurrentlyMerged && activeColliderChain.colliderChain != null && OtherController.activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.ChainDistance = player.MovementData.MovementParameters.merge.MergeChain.Distance / 1.5f;
        }
        else if (contractChain == false)
        {
            activeColliderChain.colliderChain.ChainDistance = player.MovementData.MovementParameters.merge.MergeChain.Distance;
        }
    }
    
    private void ExtendReactionMergeArm(MergeTarget lastMergeTarget)
    {
        var layerName = player != PlayerInfo.Instance.PlayerOneData ? "PlayerOnePlatform" : "PlayerTwoPlatform";

        // Uses the same search as GetClosestValidMergeTarget, with the chain just broken passed in
        // place of the current arm target.
        var target = MergeTarget.GetClosest(
            player.Transform.position,
            layerName,
            ownMergeTarget,
            lastMergeTarget,
            OtherController.CurrentTarget,
            OtherController.activeColliderChain.mergeTarget,
            player,
            CurrentlyAimingOtherPlayer || PlayersCurrentlyMerged);

        // There's any point to extend the arm to, then extend it.
        if (target != null
            && Vector2.Distance(player.Transform.position, target.transform.position) < (player.MovementData.MovementParameters.merge.MergeArmLength * 2.0f))
        {
            ExtendArm(target, false);
        }
    }

    public void MergeWithTarget(MergeTarget target)
    {
        // Merging is refused while this controller holds a chain, while already merged when the
        // target is a player, or while on a trampoline.
        if (activeColliderChain.colliderChain != null)
            return;

        if (target.IsPlayer && PlayersCurrentlyMerged)
            return;

        if ((target.IsPlayer && otherPlayer.State.Trampoline)
            || player.State.Trampoline)
        {
            return;
        }

        // Check that there's no obstruction before merging.
        if (target.IsPlayer)
        {
            // Any hit on the platform or environment layers blocks a player merge unless the hit
            // object is tagged "rails".
            var raycastResult = Physics2D.Linecast(player.Transform.position, target.transform.position, playerPlatformMask);

            // Do not merge with another player if there's obstruction, unless
            // the player is aiming at the one way platforms.
            if (raycastResult && raycastResult.collider.gameObject.tag != "rails")
            {
                return;
            }
        }

        // Get players rigid bodies.
        if (target.IsPlayer)
        {
            // Set before Swinging is read below, so the rigid-distance choice already counts the
            // other player's stuck or swinging state.
            PlayersCurrentlyMerged = true;

            // Player One is always the first one.
            var firstPlayer = player != PlayerInfo.Instance.PlayerTwoData ? player : PlayerInfo.Instance.GetOtherPlayerData(player);
            var secondPlayer = PlayerInfo.Instance.GetOtherPlayerData(firstPlayer);

            CreateMergeChain(otherPlayer.GameObject.GetComponent<MergeTarget>(), Swinging, firstPlayer.PhysicsData.RigidBody, secondPlayer.PhysicsData.RigidBody);

            PlayersMerged.Broadcast(null);

            // In some cases we might extend the arm to the other player, so we retract it here when connected.
            if (OtherController.ActiveMergeArm && OtherController.MergeArm.Target.IsPlayer)
            {
                OtherController.RetractArm(true);
            }

            if (FileLogger.LoggingActive)
            {
                FileLogger.Log("merge player", player.GameObject.name + ":" + player.Transform.position);
            }

            SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.5f, 0.2f, 0.2f, SwitchVibrationEvent.DropoffType.Linear, true));
        }
        else
        {
            // Object chains run from this player to the target's body; rigidity comes from the
            // target's SwingingTarget flag.
            CreateMergeChain(target, target.SwingingTarget, player.PhysicsData.RigidBody, target.RigidBody);
            target.OnMerged(player);

            if (FileLogger.LoggingActive)
            {
                FileLogger.Log("merge object", player.GameObject.name + ":" + player.Transform.position);
            }

            SwitchVibrationController.Instance.AddEvent(player, SwitchVibrationEvent.Create(0.5f, 0, 0.2f, SwitchVibrationEvent.DropoffType.Linear, true));
        }

        if (mergeParameters.MergeParticleEffect != null)
        {
            // The particle effect spawns midway between the player and the target.
            GameObject.Instantiate(mergeParameters.MergeParticleEffect, (player.Transform.position + target.transform.position) / 2.0f, Quaternion.identity);
        }
    }

    private void CreateMergeChain(MergeTarget target, bool rigidDistance, Rigidbody2D firstBody, Rigidbody2D secondBody)
    {
        // Feeds the unmerge cooldown in BreakMergeChain.
        LastMergeTime = Time.time;

        var chain = new ColliderChain(
            firstBody,
            secondBody,
            GetMergeChainLayer(firstBody.gameObject, secondBody.gameObject));
        chain.ChainLinkCount = mergeParameters.MergeChain.LinkCount;
        chain.ChainMass = mergeParameters.MergeChain.Mass;
        chain.ChainFrequency = mergeParameters.MergeChain.Frequency;
        chain.ChainDampening = mergeParameters.MergeChain.Dampening;
        chain.RotationDampening = mergeParameters.MergeChain.RotationalDampening;
        chain.ColliderHeight = mergeParameters.MergeChain.ColliderRadius;
        chain.ChainDistance = mergeParameters.MergeChain.Distance;
        chain.RigidDistance = rigidDistance;
        chain.ChainActive = true;

        // The renderer is added to the player's object and destroyed in RemoveActiveColliderChain.
        var chainRenderer = player.GameObject.AddComponent<ColliderChainRenderer>();
        chainRenderer.ColliderChain = chain;
        chainRenderer.ChainParticleSystem = mergeParameters.MergeChain.ChargingParticles;

        // The end colours are set only for bodies that belong to a player, so an object end keeps
        // the renderer's default colour.
        var chosenPlayer = PlayerInfo.Instance.GetPlayerData(firstBody.gameObject);

        if (chosenPlayer != null)
        {
            chainRenderer.StartColour = chosenPlayer.GraphicsData.CharacterData.Colour;
        }

        chosenPlayer = PlayerInfo.Instance.GetPlayerData(secondBody.gameObject);

        if (chosenPlayer != null)
        {
            chainRenderer.EndColour = chosenPlayer.GraphicsData.CharacterData.Colour;
        }

        activeColliderChain = new ColliderChainData
        {
            colliderChain = chain,
            mergeTarget = target, 
            colliderChainRenderer = chainRenderer
        };

        // Touching any object with a KillPlayerSurface component breaks the chain through the
        // normal break path.
        chain.OnCollision.AddListener((data) =>
        {
            var collisionData = (Collision2D)data;
            if (collisionData.gameObject.GetComponent<KillPlayerSurface>() != null)
            {
                BreakMergeChain();
            }
        });
    }

    private string GetMergeChainLayer(GameObject firstBody, GameObject secondBody)
    {
        // Chooses a layer from which players the two bodies belong to: both, player one only,
        // player two only, or neither.
        var playerOneInvolved = PlayerInfo.Instance.PlayerOneData.GameObject == firstBody || PlayerInfo.Instance.PlayerOneData.GameObject == secondBody;
        var playerTwoInvolved = PlayerInfo.Instance.PlayerTwoData.GameObject == firstBody || PlayerInfo.Instance.PlayerTwoData.GameObject == secondBody;

        if ((playerOneInvolved && playerTwoInvolved))
        {
            return "DuelColliderChain";
        }
        else if (playerOneInvolved)
        {
            return "PlayerOneColliderChain";
        }
        else if (playerTwoInvolved)
        {
            return "PlayerTwoColliderChain";
        }
        else
        {
            return "StandardColliderChain";
        }
    }

    private void RemoveActiveColliderChain()
    {
        // Does nothing without a chain. All three fields are nulled so the chain-based checks
        // report no chain afterwards.
        if (activeColliderChain.colliderChain != null)
        {
            activeColliderChain.colliderChain.DestroyChain(true);
            GameObject.Destroy(activeColliderChain.colliderChainRenderer);

            if (activeColliderChain.mergeTarget != null && mergeParameters.MergeParticleEffect != null)
            {
                GameObject.Instantiate(mergeParameters.MergeParticleEffect, (player.Transform.position + activeColliderChain.mergeTarget.transform.position) / 2.0f, Quaternion.identity);
            }

            activeColliderChain.colliderChain = null;
            activeColliderChain.colliderChainRenderer = null;
            activeColliderChain.mergeTarget = null;
        }
    }

    private bool HasSwingTargetConnection()
    {
        // First check the player's own chain.
        if (((activeColliderChain.colliderChain != null && activeColliderChain.mergeTarget.SwingingTarget)
                || (PlayersCurrentlyMerged && (otherPlayer.State.Stuck || (OtherController.activeColliderChain.colliderChain != null && OtherController.activeColliderChain.mergeTarget.SwingingTarget)))))
        {
            return true;
        }

        return false;
    }

    private void LongDistanceMergeArm()
    {
        var isRespawning = PlayerInfo.Instance.PlayerOneData.State.Dead || PlayerInfo.Instance.PlayerTwoData.State.Dead;

        // Fires once when this player is within 5 units of either camera x limit, the players are
        // over 20 apart, no view box is active, nobody is dead and at least 3 s have passed since
        // respawn.
        if (!distanceMergeArmActive && !ColliderChainActive &&
            (player.Transform.position.x > DuelPlayerCameraManager.Instance.PlayerMaxXRange - 5.0f
                || player.Transform.position.x < DuelPlayerCameraManager.Instance.PlayerMinXRange + 5.0f) &&
                PlayerInfo.Instance.PlayerDistance > 20.0f && !DuelPlayerCameraManager.Instance.DuelCameraController.ViewBoxActive &&
                !(isRespawning) && Time.time - (player.GameplayData.RespawnComponent.LastRespawnTime) > 3.0f)
        {
            ExtendArm(otherPlayer.GameObject.GetComponent<MergeTarget>(), false);
            distanceMergeArmActive = true;
        }

        // Retracts once the player is strictly back inside the inner band: with limits 0 and 50, a
        // position between 5 and 45.
        if (distanceMergeArmActive && player.Transform.position.x < DuelPlayerCameraManager.Instance.PlayerMaxXRange - 5.0f && player.Transform.position.x > DuelPlayerCameraManager.Instance.PlayerMinXRange + 5.0f)
        {
            RetractArm(false);
            distanceMergeArmActive = false;
        }
    }

    private GameObject GetActiveSwingTarget()
    {
        // Null unless this controller's own chain leads to a swinging target.
        if (activeColliderChain.colliderChain != null && activeColliderChain.mergeTarget.SwingingTarget)
        {
            return activeColliderChain.mergeTarget.gameObject;
        }

        return null;
    }
}
