/// <summary>
/// Retracts the merge arm, passing false to RetractArm, and is usable only while a merge arm is
/// active.
/// </summary>
public class RetractMergeArmCommand : MovementCommand {
    public override bool CanExecute(PlayerData player) {
        return player.MovementData.MergeController.ActiveMergeArm;
    }

    public override void Execute(PlayerData player) {
        player.MovementData.MergeController.RetractArm(false);
    }
}
