/// <summary>
/// Encapsulates the deactivation of the spike ball's extension
/// </summary>
public class DeactivateWaterPinDropCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Always allowed, so the button release can clear the pin drop even after the player has
        // left the water.
        return true;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.WaterPinDropController.DeactivatePinDrop();
    }
}
