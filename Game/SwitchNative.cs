using UnityEngine;

/// <summary>
/// Wrapper for Switch native methods.
/// </summary>
public class SwitchNative
{
    /// <summary>
    /// Always returns 0, whatever the console's language setting is.
    /// </summary>
    public static int GetSystemLanguage()
    {
        return 0;
    }
}
