using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GetInputValue returns a stored value, and Name is what identifies the source in game.
/// </summary>
public interface InputSource
{
	/// <summary>
	/// Gets the name of this input source.  Used to identify it in game.
	/// </summary>
	/// <value>The name.</value>
	string Name { get; }

	/// <summary>
	/// Gets the actual stored value of this axis.
	/// </summary>
	/// <returns>The input value.</returns>
	/// <param name="input">Input.</param>
	float GetInputValue (InputMethod input);

	/// <summary>
	/// Gets all the possible controller input methods.
	/// </summary>
	/// <returns>The input methods.</returns>
	List<InputMethod> GetInputMethods ();
}

/// <summary>
/// Values follow order: Keyboard is 0 and Controller is 1.
/// </summary>
public enum InputSourceType
{
	Keyboard,
	Controller
}
