/// <summary>
/// Encapsulates the activation of the spike ball's extension
/// </summary>
public class ActivateWaterPinDropCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Only underwater, when not already dropping and not close to the surface. CommandFactory
        // sends this only when the player is InWater.
        return player.State.InWater
            && !player.State.WaterPinDrop
            && !player.MovementData.WaterzoneState.CloseToSurface;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.WaterPinDropController.ActivatePinDrop();
    }
}
