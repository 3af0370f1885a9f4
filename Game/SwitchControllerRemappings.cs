/*
 * Maps a remapping choice to a table of button pairs for single-player, two-player full-controller
 * and two-player Joy-Con layouts. Each overload returns the same shared static dictionary on every
 * call, or null when the choice has no table. Every single-player choice falls into the null case.
 */
using System.Collections.Generic;
public class SwitchControllerRemappings
{
    /// <summary>
    /// Has only a default branch, so any value yields null.
    /// </summary>
    public static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> GetRemapping(SwitchRemappingSinglePlayer type)
    {
        switch (type)
        {
            default:
                return null;
        }
    }

    /// <summary>
    /// Unlisted choices return null, so callers must treat null as no remapping.
    /// </summary>
    public static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> GetRemapping(SwitchRemappingTwoPlayerFull type)
    {
        switch (type)
        {
            case SwitchRemappingTwoPlayerFull.Alt:
                return TwoPlayerFull_Alt;
            default:
                return null;
        }
    }

    /// <summary>
    /// Each listed choice returns its own table, and any other value returns null.
    /// </summary>
    public static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> GetRemapping(SwitchRemappingTwoPlayerJoycon type)
    {
        switch (type)
        {
            case SwitchRemappingTwoPlayerJoycon.Alt:
                return TwoPlayerJoycon_Alt;
            case SwitchRemappingTwoPlayerJoycon.Alt2:
                return TwoPlayerJoycon_Alt2;
            default:
                return null;
        }
    }

    /// <summary>
    /// A button can be both a key and a value within one table, as R is here.
    /// </summary>
    private static Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> TwoPlayerFull_Alt = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>
    {
        { nn.hid.NpadButton.R, nn.hid.NpadButton.A },
        { nn.hid.NpadButton.StickL, nn.hid.NpadButton.R },
    };

    private static readonly Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> TwoPlayerJoycon_Alt = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>
    {
        { nn.hid.NpadButton.Y, nn.hid.NpadButton.RightSR },
        { nn.hid.NpadButton.Right, nn.hid.NpadButton.LeftSR }
    };

    /// <summary>
    /// A and Left each appear both as a key and as a value, so entries in this table overlap across
    /// keys and values.
    /// </summary>
    private static readonly Dictionary<nn.hid.NpadButton, nn.hid.NpadButton> TwoPlayerJoycon_Alt2 = new Dictionary<nn.hid.NpadButton, nn.hid.NpadButton>
    {
        { nn.hid.NpadButton.A, nn.hid.NpadButton.RightSR },
        { nn.hid.NpadButton.Left, nn.hid.NpadButton.LeftSR },
        { nn.hid.NpadButton.Y, nn.hid.NpadButton.A },
        { nn.hid.NpadButton.Right, nn.hid.NpadButton.Left }
    };
}
