/// <summary>
/// This is fired when the player cancels aiming a fling. It notifies the fling controller
/// </summary>
public class CancelFlingCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // The Cancel button is sent on every press; this guard makes it do nothing unless a fling
        // is being aimed.
        return player.MovementData.FlingController.FlingAiming;
    }

    public override void Execute(PlayerData player)
    {
        player.MovementData.FlingController.CancelAiming();
    }
}
