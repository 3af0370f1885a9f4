/// <summary>
/// The type of input available in the overworld, NOTE: update OverworldInput pointers if add more!
/// </summary>
public enum OverworldInputType
{
	/// <summary>
	/// Values follow declaration order from Left 0 to Alt 6.
	/// </summary>
	Left,
	Right,
	Up,
	Down,
	Select,
	Back,
	Alt
}
