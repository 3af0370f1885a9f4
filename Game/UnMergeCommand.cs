/*
 * Splits merged players, but only once more than 0.2 s have passed since the last merge.
 */
using UnityEngine;

public class UnMergeCommand : MovementCommand {
    public override bool CanExecute(PlayerData player) {
        return player.State.MergedToOtherPlayer && Time.time - PlayerInfo.Instance.MergeData.LastMergeTime > 0.2f;
    }

    public override void Execute(PlayerData playerData) {
        PlayerInfo.Instance.MergeData.SplitPlayers();
    }
}
