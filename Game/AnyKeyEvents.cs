/*
 * Broadcasts AnyKeyPressed once: on the first key press after the serialized delay, in seconds,
 * has counted down in Update, or earlier through a direct TriggerAnyKeyPressed call.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/any-key-events-flow-chart")]
public class AnyKeyEvents : MonoBehaviour
{
	[SerializeField, Tooltip("The delay before any buttons will be received")]
	private float delay = 1;

	public readonly EventBroadcaster AnyKeyPressed = new EventBroadcaster();

	private bool triggered;

	public void TriggerAnyKeyPressed()
	{
		if(triggered == true)
		{
			return;
		}
		triggered = true;
		AnyKeyPressed.Broadcast(null);
	}

	void Update()
	{
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			return;
		}

		if (Input.anyKeyDown)
		{
			TriggerAnyKeyPressed();
		}
	}
}
