/// <summary>
/// Menu group prefixes returned by responders' MenuPath. Each one ends with a slash.
/// </summary>
public static class EventEditorPaths
{
	/// <summary>
	/// Path to the game control group (goes with EventResponders/EventResponders).
	/// </summary>
	public static string GAME_CONTROL = "Game Control/";

	/// <summary>
	/// Path to the sounds group (goes with EventResponders/EventResponders).
	/// </summary>
	public static string SOUNDS = "Sounds/";

	/// <summary>
	/// Path to the fx group (goes with EventResponders/EventResponders).
	/// </summary>
	public static string FX = "FX/";

    /// <summary>
    /// Path to the UI group (goes with EventResponders/EventResponders).
    /// </summary>
	public static string UI = "UI/";
}
