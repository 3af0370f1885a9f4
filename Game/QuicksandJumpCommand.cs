/// <summary>
/// Base for jumps out of quicksand, usable only while sinking and neither on a trampoline nor
/// stuck. ApplyJumpForce sets the fixed quicksand jump velocity without the jump event, then raises
/// the struggle event.
/// </summary>
public abstract class QuicksandJumpCommand : MovementCommand {
    public override bool CanExecute(PlayerData player)
    {
        return player.State.SinkingInQuicksand && !player.State.Trampoline && !player.State.Stuck;
    }

    protected void ApplyJumpForce(PlayerData playerData) {
        // Jumps to a fixed velocity without raising the jump event.
        playerData.MovementData.JumpController.JumpAbsolute(playerData.MovementData.MovementParameters.standardMovement.QuicksandJumpVelocity, triggerJumpEvent: false);
        playerData.GameplayData.PlayerEvents.OnQuicksandStruggle();
    }
}
