/*
 * Watches two pressure plates and fires BothPlatesTriggered and SwitchActivated once each time
 * both are held together. The plate listeners only set flags, and Update compares them, so
 * detection can trail by a frame.
 */
using UnityEngine;

[LinkedDocumentation("https://docs.example/document/pressure-plates")]
public class PressurePlatePair : MonoBehaviour, ISwitch
{
    public readonly EventBroadcaster BothPlatesTriggered = new EventBroadcaster();

	[Tooltip("The first pressure plate of the pair")]
	[SerializeField]
	private PressurePlateComponent PressurePlateA;

	[Tooltip("The second pressure plate of the pair")]
	[SerializeField]
	private PressurePlateComponent PressurePlateB;

	public bool Active;

	/// <summary>
	/// Each flag follows the last event from its plate: true after a trigger and false after a
	/// release.
	/// </summary>
	private bool plateA;
	private bool plateB;

    private readonly EventBroadcaster switchActivated = new EventBroadcaster();
    public EventBroadcaster SwitchActivated { get { return switchActivated; } }

	void Start()
	{
		PressurePlateA.PlateTriggered.AddListener(() => { plateA = true; });
        PressurePlateA.PlateReleased.AddListener(() => { plateA = false; });

        PressurePlateB.PlateTriggered.AddListener(() => { plateB = true; });
        PressurePlateB.PlateReleased.AddListener(() => { plateB = false; });
	}

	void Update()
	{
		if (plateA && plateB)
		{
			// Active fires the events once when both plates become held. Releasing either plate
			// resets it, so the next double press fires again.
			if (!Active)
			{
				Active = true;
				BothPlatesTriggered.Broadcast();
				switchActivated.Broadcast();
			}
		}
		else
			Active = false;
	}
}
