/// <summary>
/// This is fired when the player aims a fling. It notifies the fling controller
/// </summary>
public class AimFlingCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Aiming is only possible while stuck to something.
        return player.State.Stuck;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.FlingController.AimFling();
    }
}
