/// <summary>
/// Defines an input assignment which is played to an InputSource.
/// </summary>
public interface InputAssignment
{
	/// <summary>
	/// Gets the method of input.
	/// </summary>
	/// <value>The type of input.</value>
	InputMethodType InputType
	{
		// Tells whether this assignment treats its input as a Button or an Axis.
		get;
	}

	/// <summary>
	/// Gets the source of the input.
	/// </summary>
	/// <value>The type of the input source.</value>
	InputSourceType InputSource
	{
		// Keyboard or Controller; this is separate from the InputSource object passed to
		// MatchesInputMethod.
		get;
	}

	/// <summary>
	/// Updates the input method values.
	/// </summary>
	/// <param name="inputMethod">Input method.</param>
	/// <param name="newValue">New value of the input method (normalized from -1 to 1).</param>
	/// <param name="oldValue">Old value of the input method (normalized from -1 to 1).</param>
	void UpdateInputMethodValue (InputMethod inputMethod, float newValue, float oldValue);

	/// <summary>
	/// Gets the translated newValue from an Input.
	/// </summary>
	/// <returns>The translated newValue.</returns>
	float GetTranslatedValue ();

	/// <summary>
	/// Gets the translated oldValue.
	/// </summary>
	/// <returns>The translated oldValue.</returns>
	float GetTranslatedOldValue ();

	/// <summary>
	/// Whether this assignment matches the input method described.
	/// </summary>
	/// <param name="inputSource"></param>
	/// <param name="inputMethod"></param>
	bool MatchesInputMethod (InputSource inputSource, InputMethod inputMethod);
}

/// <summary>
/// Both kinds report values in the -1 to 1 range given to UpdateInputMethodValue.
/// </summary>
public enum InputMethodType
{
	Button,
	Axis
}
