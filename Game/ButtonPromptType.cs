/// <summary>
/// The set of button prompts to display.
/// </summary>
public enum ButtonPromptType
{
	/// <summary>
	/// Values follow declaration order from Keyboard 0 to None 5.
	/// </summary>
	Keyboard,
	Xbox,
	Playstation,
	Switch1Player,
	Switch2Player,
	None
}
