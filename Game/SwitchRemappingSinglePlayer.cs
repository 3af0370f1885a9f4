/// <summary>
/// Button layouts for one player on the Switch. Each name is the language key of its option.
/// </summary>
public enum SwitchRemappingSinglePlayer
{
    Normal
}
