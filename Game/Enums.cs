public enum Language
{
	/// <summary>
	/// Values follow declaration order from English 0 to Italian 6.
	/// </summary>
	English,
	Japanese,
	German,
	French,
	Chinese,
	Spanish,
	Italian
}

/// <summary>
/// enum of all possible keybindings
/// </summary>
public enum KeyBindingValues
{
	/// <summary>
	/// Directions run Up, Down, Left, Right here but clockwise in EnumDirection, so their values do
	/// not line up.
	/// </summary>
	Up,
	Down,
	Left,
	Right,
	Jump,
	Trampoline,
	Merge,
	ThumbsUp,
	ThumbsDown
}

public enum EnumDirection
{
	Up,
	Right,
	Down,
	Left
}

/// <summary>
/// An exhaustive list of bindable axes for controllers.
/// It's important that this reflects the inputmanager.
/// </summary>
public enum GamepadInputValue
{
	/// <summary>
	/// Position sets each value, so keep the order in step with the input manager.
	/// </summary>
	LeftStickHorizontal,
	LeftStickVertical,
	RightStickHorizontal,
	RightStickVertical,
	RightStickButton,
	LeftStickButton,
	A,
	B,
	X,
	Y,
	LeftBumper,
	RightBumper,
	LeftTrigger,
	RightTrigger,
	Start,
	Back,
	Options,//keyboard version of start
	Select,//keyboard version of back
	Pause,//system windows version of start
	System,//system windows version of back
	DPadUp,
	DPadDown,
	DPadRight,
	DPadLeft
}
