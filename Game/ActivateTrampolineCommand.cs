/// <summary>
/// Encapsulates the activation of the trampoline
/// </summary>
public class ActivateTrampolineCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Allowed on the ground or in the air, but refused while Stuck, InSlingshotCup or
        // Slingshotting is set, or while this player's merge collider chain is active.
        return
            (player.State.OnGround || player.State.InAir)
            && !player.State.Stuck
            && !player.State.InSlingshotCup
            && !player.State.Slingshotting
            && !player.MovementData.MergeController.ColliderChainActive;
    }

    public override void Execute(PlayerData playerData)
    {
        playerData.MovementData.TrampolineController.ActivateTrampoline();
    }
}
