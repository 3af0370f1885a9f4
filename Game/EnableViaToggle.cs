using System;
/// <summary>
/// Enable a certain field via toggle condition.
/// 
/// Only works if you add the EnableToggleDrawer script to the editor directory.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class EnableViaToggle : System.Attribute
{
    /// <summary>
    /// This is only read by editor code; the attribute does nothing at runtime by itself.
    /// </summary>
    public bool toggle;
    public EnableViaToggle(bool toggle)
    {
        this.toggle = toggle;
    }
}
