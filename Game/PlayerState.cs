/*
 * Answers state questions about one player by reading movement, gameplay and shared PlayerInfo
 * data at the moment of each call, so most properties are not cached. Besides the identity fixed
 * at construction, InWater is the only stored state, and it changes only when Update runs.
 */
using UnityEngine;

public class PlayerState {

    public PlayerState(PlayerData player) {
        this.Player = player;
        // Any object not named exactly PlayerOne is treated as player two.
        this.IsPlayerOne = player.GameObject.name == "PlayerOne";
        this.IsPlayerTwo = !this.IsPlayerOne;
    }

    public PlayerData Player { get; private set; }

    public bool IsPlayerOne { get; private set; }

    public bool IsPlayerTwo { get; private set; }

    /// <summary>
    /// Also counts as grounded during a walking jump, so InAir is false then.
    /// </summary>
    public bool OnGround {
        get { return Player.MovementData.GroundDetector.TouchingGround ||
            Player.MovementData.WalkingEffectsController.WalkingJumpActive; }
    }

    public bool AgainstGround {
        get { return Player.MovementData.GroundDetector.AgainstSurface; }
    }

    public bool InAir {
        get { return !OnGround; }
    }

    public bool Stuck {
        get { return Player.MovementData.StuckController.CurrentlyStuck; }
    }

    public bool Trampoline {
        get { return Player.MovementData.TrampolineController.TrampolineActive; }
    }

    public bool AimingFling {
        get { return Player.MovementData.FlingController.FlingAiming; }
    }

    /// <summary>
    /// A shared flag, so both players report the same value.
    /// </summary>
    public bool MergedToOtherPlayer {
        get {
            return PlayerInfo.Instance.PlayersMerged;
        }
    }

    /// <summary>
    /// True in any slingshot state other than Inactive, for either player.
    /// </summary>
    public bool Slingshotting {
        get {
            return PlayerInfo.Instance.SlingshotController.CurrentState != SlingshotController.SlingshotState.Inactive;
        }
    }

    public bool InSlingshotCup {
        get {
            return PlayerInfo.Instance.SlingshotController.AimingPlayer == this.Player;
        }
    }

    public bool StretchingSlingshot {
        get {
            return this.Slingshotting && PlayerInfo.Instance.SlingshotController.StretchingPlayer == this.Player;
        }
    }

    public bool InWater { get; private set; }

    public bool WaterPinDrop {
        get {
            return Player.MovementData.WaterPinDropController.PinDropActive;
        }
    }

    public bool InAirEmitter {
        get {
            return Player.MovementData.InZone("AirEmitter");
        }
    }

    public bool Swinging {
        get {
            // Requires this player's merge controller to be swinging, or the partner's while
            // merged; this player unstuck; and either airborne or grounded with a stuck partner.
            return (Player.MovementData.MergeController.Swinging || MergeController.PlayersCurrentlyMerged && 
                PlayerInfo.Instance.GetOtherPlayerData(Player).MovementData.MergeController.Swinging) && 
                !Player.MovementData.StuckController.CurrentlyStuck &&
                (!OnGround || PlayerInfo.Instance.GetOtherPlayerData(Player).State.Stuck);
        }
    }

    public bool DuelSwinging {
        get {
            // Swinging while MergeController reports the players merged.
            return this.Player.State.Swinging && MergeController.PlayersCurrentlyMerged;
        }
    }

    public bool SwingingOnVine {
        get {
            // Requires an active collider chain plus a vine target, either on this player's
            // connection or, while merged, on the partner's.
            return Player.MovementData.MergeController.ColliderChainActive &&
                ((Player.MovementData.MergeController.ConnectedTarget != null && Player.MovementData.MergeController.ConnectedTarget.SwingingVineTarget) ||
                (this.MergedToOtherPlayer && PlayerInfo.Instance.GetOtherPlayerData(Player).MovementData.MergeController.ConnectedTarget != null && PlayerInfo.Instance.GetOtherPlayerData(Player).MovementData.MergeController.ConnectedTarget.SwingingVineTarget));
        }
    }

    public bool Floating {
        get {
            // Floating means trampoline mode inside an AirEmitter zone.
            return InAirEmitter && Trampoline;
        }
    }

    public bool Dead {
        get {
            return Player.GameplayData.IsDead;
        }
    }

    public bool OnQuicksand {
        get {
            return Player.MovementData.QuicksandState.OnQuicksand;
        }
    }

    public bool SinkingInQuicksand {
        get {
            return Player.MovementData.QuicksandState.Sinking;
        }
    }

    /// <summary>
    /// Call each frame so InWater stays current; it is the only zone result kept here.
    /// </summary>
    public void Update() {
        InWater = Player.MovementData.InZone("water");
    }
}
