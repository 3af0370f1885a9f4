/// <summary>
/// Defines an action which can be bound to various input methods
/// </summary>
public class ControlAction
{
	private string name; // firendly name for the action
	private InputMethodType inputType; // the type of input that is required, e.g. axis

	/// <summary>
	/// Both values are fixed at construction; InputType decides which assignments ControlMapping
	/// accepts for this action.
	/// </summary>
	public ControlAction(string name, InputMethodType inputType)
	{
		this.name = name;
		this.inputType = inputType;
	}

	/// <summary>
	/// A friendly name for this action
	/// </summary>
	public string Name
	{
		get
		{
			return this.name;
		}
	}

	/// <summary>
	/// The type of input that is required
	/// </summary>
	public InputMethodType InputType
	{
		get
		{
			return this.inputType;
		}
	}
}
