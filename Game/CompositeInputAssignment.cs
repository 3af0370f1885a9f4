/*
 * Combines two input methods from one source into a single axis value: positive minus negative,
 * clamped to the range -1 to 1.
 */
using UnityEngine;

/// <summary>
/// An InputAssignment that represents the differnce between two other input assignments (i.e. A - B = C)
/// </summary>
public class CompositeInputAssignment : InputAssignment
{
	private InputSource inputSource;

	private InputMethod positiveInputMethod;
	private InputMethod negativeInputMethod;

	private float positiveValue;
	private float negativeValue;

	private float oldCombinedValue;

	public CompositeInputAssignment(InputSource inputSource, InputMethod positiveInputMethod, InputMethod negativeInputMethod)
	{
		this.inputSource = inputSource;
		this.positiveInputMethod = positiveInputMethod;
		this.negativeInputMethod = negativeInputMethod;
	}

	public InputMethodType InputType
	{
		get
		{
			return InputMethodType.Axis;
		}
	}

	public InputSourceType InputSource
	{
		get
		{
			return this.positiveInputMethod.InputSource;
		}
	}

	public void UpdateInputMethodValue(InputMethod inputMethod, float newValue, float oldValue)
	{
		// The combined value is captured before either side changes, so GetTranslatedOldValue
		// gives the value as it stood before this update; an input method matching neither side
		// leaves both sides unchanged.
		this.oldCombinedValue = this.GetTranslatedValue();
		if (inputMethod == this.positiveInputMethod)
		{
			this.positiveValue = newValue;
		}
		else if (inputMethod == this.negativeInputMethod)
		{
			this.negativeValue = newValue;
		}
	}

	public float GetTranslatedValue()
	{
		// For example positive 1 and negative 0.3 give 0.7, and positive 0 with negative 1 gives
		// -1.
		return Mathf.Clamp(this.positiveValue - this.negativeValue, -1, 1);
	}

	public float GetTranslatedOldValue()
	{
		return this.oldCombinedValue;
	}

	public bool MatchesInputMethod(InputSource inputSource, InputMethod inputMethod)
	{
		return this.inputSource == inputSource && (this.positiveInputMethod == inputMethod || this.negativeInputMethod == inputMethod);
	}
}
