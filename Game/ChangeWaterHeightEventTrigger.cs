/*
 * Moves a WaterZone to the height marker at a configured index when the event fires, ignoring
 * repeat firings while TriggerOnce is set.
 */
using UnityEngine;

public class ChangeWaterHeightEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The index of the water height marker to change to")]
    private int WaterHeightIndex;

    [SerializeField()]
    [Tooltip("The water to change")]
    private WaterZone WaterZone;

    [SerializeField()]
    [Tooltip("Whether this height change should only be triggered once")]
    private bool TriggerOnce = true;

    private bool triggered;

    public override void Action()
    {
        if (triggered && TriggerOnce)
            return;

        // Set before the height change, so a repeat firing is blocked even if ChangeWaterHeight
        // throws.
        this.triggered = true;
        WaterZone.ChangeWaterHeight(WaterHeightIndex);
    }
}
