public class CommandHandler
{
    private PlayerData playerData;

    public CommandHandler(PlayerData playerData)
    {
        this.playerData = playerData;
    }

    /// <summary>
    /// Executes the command if allowed
    /// </summary>
    /// <param name="command"></param>
    public void HandleCommand(MovementCommand command)
    {
        // The single gate for all commands: Execute runs only when CanExecute returned true for
        // the same player in the same call.
        if (command.CanExecute(playerData))
        {
            command.Execute(playerData);
        }
    }
}
