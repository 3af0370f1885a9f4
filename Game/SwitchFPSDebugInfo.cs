using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple debug text component that displays the average FPS over 60 frames.
/// </summary>
public class SwitchFPSDebugInfo : MonoBehaviour
{
	[SerializeField]
	private Text text;

	private float lastFrameTime;

	void Update()
	{
		// Shows 60 divided by the scaled seconds since the last reading; for example, 1.0 s gives
		// 60.
		if (Time.frameCount % 60 == 0)
		{
			float difference = Time.time - lastFrameTime;
			lastFrameTime = Time.time;
			text.text = (60.0f / difference).ToString();
		}
	}
}
