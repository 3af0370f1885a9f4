/// <summary>
/// Emotions can override priority allowing the users to react to in game events.
/// Once certain priority is reached the blob will play the more elaborate aniamtion
/// then slowly count down to nominal states.
/// </summary>
public enum EmotionPriority
{
	/// <summary>
	/// Values step by 10 from ExtreamlyLow 0 to ExtreamlyHigh 80, and a larger number means a
	/// higher priority.
	/// </summary>
	ExtreamlyHigh = 80,
	VeryHigh = 70,
	High = 60,
	MediumHigh = 50,
	Medium = 40,
	MediumLow = 30,
	Low = 20,
	VeryLow = 10,
	ExtreamlyLow = 0
}
