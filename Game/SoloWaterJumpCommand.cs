/// <summary>
/// Runs the water jump directly, under WaterJumpCommand's conditions and cooldown.
/// </summary>
public class SoloWaterJumpCommand : WaterJumpCommand {
    public override void Execute(PlayerData player) {
        ApplyJumpForce(player);
    }
}
