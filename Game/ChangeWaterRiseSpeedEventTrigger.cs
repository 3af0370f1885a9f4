/*
 * Sets a WaterZone's ChangeHeightSpeed to a configured value each time the event fires.
 */
using UnityEngine;

public class ChangeWaterRiseSpeedEventTrigger : EventTrigger
{
    [SerializeField()]
    private WaterZone waterZone;

    [SerializeField()]
    private float newSpeed;

    public override void Action()
    {
        waterZone.ChangeHeightSpeed = newSpeed;
    }
}
