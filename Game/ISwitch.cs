/*
 * Exposes the EventBroadcaster through which a switch announces its activation.
 */
using UnityEngine;

public interface ISwitch
{
    EventBroadcaster SwitchActivated { get; }
}
