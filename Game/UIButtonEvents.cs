/*
 * Lets any caller raise a click broadcast by calling FireClickEvent.
 */
using UnityEngine;

public class UIButtonEvents : MonoBehaviour
{
    public readonly EventBroadcaster OnClick = new EventBroadcaster();

    public void FireClickEvent()
    {
        OnClick.Broadcast();
    }
}
