/*
 * Pairs an event name with an EventResponder and the type name of the component it targets, so the
 * target is found again by type on a given GameObject instead of being held as a direct reference.
 * Clone copies the responder for a new owner and rebuilds the wrapper against another object.
 */
using System;
using UnityEngine;

[Serializable]
public class EventResponseWrapper
{
    [Obsolete("Direct MonoBehaviour references are no longer allowed. They are not compatible with prefabs.")]
    [SerializeField]
    private MonoBehaviour targetComponent;
    [SerializeField]
    private string targetComponentTypeName;

    [SerializeField]
    private string eventName;

    [SerializeField]
    private EventResponder responder;
    public string EventName { get { return eventName; } }
    public EventResponder Responder { get { return responder; } }

    public EventResponseWrapper(MonoBehaviour targetComponent, string eventName, EventResponder responder)
    {
        this.targetComponentTypeName = targetComponent.GetType().Name;
        this.eventName = eventName;
        this.responder = responder;
    }

    public MonoBehaviour GetTargetComponent(GameObject targetObject)
    {
        // When a legacy direct reference is still serialized but the type name is empty, the name
        // is taken from that reference so the lookup below still works.
        if(targetComponent != null)
        {
            if(targetComponentTypeName == null || targetComponentTypeName == string.Empty)
            {
                targetComponentTypeName = targetComponent.GetType().Name;
            }
        }
        return (MonoBehaviour)targetObject.GetComponent(targetComponentTypeName);
    }

    public EventResponseWrapper Clone(GameObject targetObject, int ownerID)
    {
        EventResponder clonedResponder = GameObject.Instantiate(Responder);
        clonedResponder.Owner = ownerID;

        return new EventResponseWrapper(GetTargetComponent(targetObject), EventName, clonedResponder);
    }
}
