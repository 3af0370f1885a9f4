/// <summary>
/// Encapsulates the retraction of the trampoline
/// </summary>
public class DeactivateTrampolineCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Always allowed, so releasing the Trampoline button clears the trampoline from any state.
        return true;
    }

    public override void Execute(PlayerData playerData)
    {
        playerData.MovementData.TrampolineController.DeactivateTrampoline();
    }
}
