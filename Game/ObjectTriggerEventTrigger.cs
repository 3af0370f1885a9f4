using UnityEngine;

/// <summary>
/// Triggers the Trigger() event on an object A event trigger is fired. Used for moving platforms and elevators, etc
/// </summary>
public class ObjectTriggerEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("The triggerable object to trigger")]
    private TriggerableObject triggerObject;



    public override void Action()
    {
        // An unassigned target is ignored.
        if (triggerObject != null)
        {
            triggerObject.TriggerObject();
        }
    }
}
