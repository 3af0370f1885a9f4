/// <summary>
/// Contract for player actions: CanExecute decides whether a player may perform the action, and
/// Execute performs it.
/// </summary>
public abstract class MovementCommand {

    public abstract bool CanExecute(PlayerData player);
    public abstract void Execute(PlayerData player);
}
