/*
 * Base class for an on/off flag. Its setter notifies the subclass through OnActiveChanged and then
 * raises Activated or Deactivated. Assigning the current value does nothing.
 */
using UnityEngine;

/// <summary>
/// An abstract class for a toggalable object
/// </summary>
public abstract class ToggledObject : MonoBehaviour
{
    [SerializeField]
    private bool activated = false;

    public bool IsActive
    {
        get { return activated; }
        set
        {
            if (activated != value)
            {
                activated = value;
                // The field is already updated at this point, so subclasses read the new state
                // through IsActive; the argument is the state before the change.
                OnActiveChanged(!activated);

                if (activated)
                    Activated.Broadcast();
                else if (!activated)
                    Deactivated.Broadcast();
            }
        }
    }

    protected abstract void OnActiveChanged(bool previousActiveState);

    public readonly EventBroadcaster Activated = new EventBroadcaster();
    public readonly EventBroadcaster Deactivated = new EventBroadcaster();
}
