/// <summary>
/// Button layouts for one of two players on a full controller. RightStickJump is the default
/// layout; names starting with "Alt" pick an alternative scheme.
/// </summary>
public enum SwitchRemappingTwoPlayerFull
{
    RightStickJump,
    Alt
}
