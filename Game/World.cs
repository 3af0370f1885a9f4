/// <summary>
/// The game's three worlds.
/// </summary>
public enum World
{
    World1,
    World2,
    World3
}
