/// <summary>
/// Button layouts for one of two players on a single sideways Joy-Con. Normal is the default
/// layout; names starting with "Alt" pick an alternative scheme.
/// </summary>
public enum SwitchRemappingTwoPlayerJoycon
{
    Normal,
    Alt,
    Alt2
}
