/*
 * Extends this player's merge arm when the player is alive and not on a trampoline, no arm or
 * chain is already out, GameManager allows merging, and more than 0.2 s have passed since the last
 * split.
 */
using UnityEngine;

/// <summary>
/// This encapsulates extending the merge arm
/// </summary>
public class ExtendMergeArmCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        return !player.State.Dead
            && !player.MovementData.MergeController.ActiveMergeArm 
            && !player.MovementData.MergeController.ColliderChainActive 
            && GameManager.Instance.PlayersCanMerge
            && !player.State.Trampoline
            && Time.time - PlayerInfo.Instance.MergeData.LastSplitTime > 0.2f;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.MergeController.RetractArm(true);
        player.MovementData.MergeController.ExtendArm(null, true);
    }
}
