/// <summary>
/// This is fired at the end of the level by the EndLevelSlingshotCup script. 
/// This is to allow the player to use the thumbs up arm even though you normally would not be able to.
/// </summary>
public class EndLevelThumbsUpCommand : MovementCommand
{
    public override bool CanExecute(PlayerData player)
    {
        // Always allowed, because the factory sends this only once the level is complete with
        // input disabled.
        return true;
    }

    public override void Execute(PlayerData player)
    {
        // A controller aims the arm with the right stick; the keyboard uses the movement
        // direction.
        player.GraphicsData.ThumbsUpArm.FullControlExtendArm(player.MovementData.CurrentInputSource != InputSourceType.Keyboard
                    ? player.MovementData.RightThumbDirection
                    : player.MovementData.ThumbDirection);
    }
}
