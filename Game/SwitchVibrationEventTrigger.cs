/*
 * When its EventTrigger action runs, fires a timed rumble built from the inspector fields, giving
 * each player in range a separate event.
 */
using System;

using UnityEngine;

public class SwitchVibrationEventTrigger : EventTrigger
{
    [SerializeField]
    [Range(0, 1)]
    private float lowAmplitude;
    [SerializeField]
    [Range(0, 1)]
    private float highAmplitude;
    [SerializeField]
    private float time;
    [SerializeField]
    private bool random;
    [SerializeField]
    private SwitchVibrationEvent.DropoffType dropoffType;
    [SerializeField]
    private float requiredRange;
    [SerializeField]
    private bool useRange;

    public override void Action()
    {
        FireEvent();
    }

    public void FireEvent()
    {
        // A player must be strictly closer than requiredRange, measured in x and y only; with
        // useRange off, both players always get an event.
        if (!useRange || Vector2.Distance(PlayerInfo.Instance.PlayerOneData.Transform.position, transform.position) < requiredRange)
        {
            SwitchVibrationController.Instance.AddEvent(PlayerInfo.Instance.PlayerOneData, CreateEvent());
        }
        if (!useRange || Vector2.Distance(PlayerInfo.Instance.PlayerTwoData.Transform.position, transform.position) < requiredRange)
        {
            // Each player gets a fresh event, so each event counts down and finishes on its own.
            SwitchVibrationController.Instance.AddEvent(PlayerInfo.Instance.PlayerTwoData, CreateEvent());
        }
    }

    private SwitchVibrationEvent CreateEvent()
    {
        return SwitchVibrationEvent.Create(lowAmplitude, highAmplitude, time, dropoffType, random);
    }

    /// <summary>
    /// Draws the range in the editor as a green wire sphere when useRange is on.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (useRange)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, requiredRange);
        }
    }
}
