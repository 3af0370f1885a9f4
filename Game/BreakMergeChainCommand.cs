/*
 * Breaks the merge chain when one exists or the players are merged, and vibrates the pressing
 * player's controller; if the players are merged, the partner gets an identical vibration event.
 */
using UnityEngine;

/// <summary>
/// Orders the merge controller to retract an existing collider chain.
/// </summary>
public class BreakMergeChainCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Either condition is enough; LastMergeTime is read from this player's own merge
        // controller.
        return (player.MovementData.MergeController.ColliderChainActive || MergeController.PlayersCurrentlyMerged)
            && Time.time - player.MovementData.MergeController.LastMergeTime > 0.2f; // To make sure the vibration isn't played when merging
    }

    public override void Execute(PlayerData player)
    {
        SendSwitchVibrationEvents(player);
        player.MovementData.MergeController.BreakMergeChain();
    }

    private void SendSwitchVibrationEvents(PlayerData player)
    {
        SwitchVibrationController.Instance.AddEvent(player, SwitchVibrationEvent.Create(
             000.50f, 0f,
             000.10f,
             SwitchVibrationEvent.DropoffType.Linear, true));

        // The partner gets the event only when PlayerInfo reports the players merged, so breaking
        // a chain that was only extended vibrates just this player.
        if (PlayerInfo.Instance.PlayersMerged)
        {
            SwitchVibrationController.Instance.AddEvent(PlayerInfo.Instance.GetOtherPlayerData(player), SwitchVibrationEvent.Create(
                000.50f, 0f,
                000.10f,
                SwitchVibrationEvent.DropoffType.Linear, true));
        }
    }
}
