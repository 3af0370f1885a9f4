/*
 * Holds one player's gameplay state: the dead flag, score, event and respawn components, and the
 * PlayerKilled broadcaster. KillPlayer resets the movement controllers the death could conflict
 * with, notifies listeners, marks the player dead and sends vibration, log and analytics events.
 */
using UnityEngine;

public class PlayerGameplayData
{
    private bool isDead = false;
    private PlayerData playerData;

    public readonly EventBroadcaster PlayerKilled = new EventBroadcaster();

    public PlayerGameplayData(PlayerData playerData)
    {
        this.playerData = playerData;
    }

    public Score Score { get; private set; }
    public PlayerEvents PlayerEvents { get; private set; }
    public RespawnPlayerComponent RespawnComponent { get; private set; }
    public bool IsDead { get { return isDead; } set { isDead = value; } }

    /// <summary>
    /// Score, PlayerEvents and RespawnComponent stay null until this runs; PlayerData.Initialise
    /// calls it after MovementData.Initialise.
    /// </summary>
    public void Initilise()
    {
        Score = new Score(playerData);
        PlayerEvents = playerData.GameObject.GetComponent<PlayerEvents>();
        RespawnComponent = playerData.GameObject.GetComponent<RespawnPlayerComponent>();
    }

    /// <summary>
    /// Kills player, causing dead player to respawn
    /// </summary>
    public void KillPlayer()
    {
        // The guard reads playerData.State.Dead, so calls made while the state reports the player
        // as dead do nothing.
        if (playerData.State.Dead == false)
        {
            //Ensure that all player states created from killing the player will not interfere
            playerData.MovementData.StuckController.UnStickPlayer();
            playerData.MovementData.TrampolineController.DeactivateTrampoline();

            //Break the merge chain if the players are merged
            if (PlayerInfo.Instance.PlayersMerged)
                playerData.MovementData.MergeController.BreakMergeChain();

            //Detach arms from targets and start retracting it
            playerData.MovementData.MergeController.BreakMergeChain();
            playerData.MovementData.MergeController.RetractArm(true);

            // Slowdown flags and gravity scale are restored here so these movement changes do not
            // carry over past the death.
            playerData.MovementData.SpeedLimiter.DisableGroundSlowdown = false;
            playerData.MovementData.SpeedLimiter.DisableAirSlowdown = false;
            playerData.MovementData.ResetGravityScale();

            // The broadcast happens before isDead is set, so a listener reading IsDead during the
            // broadcast still sees false.
            PlayerKilled.Broadcast(null);

            isDead = true;
            if (FileLogger.LoggingActive)
                FileLogger.Log("killed", playerData.GameObject.name);

            SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEventPresets.HardLongRelease);

            //Logging
            AnalyticsManager.SendGameAnalyticsDesignEvent("Death:" + SceneUtilities.CurrentSceneName + ":section" + RespawnSystem.Instance.GetRespawnPointIndex(RespawnSystem.Instance.CurrentRespawnPoint.gameObject), playerData.Transform.position.x);
        }
    }
}
