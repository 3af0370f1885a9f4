using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Hooks the data-driven responses up to the events of this object's components. At Start each
/// response's responder is cloned for this owner, given this GameObject, and its HandleEvent is
/// called with the arguments each time the named EventBroadcaster on the target component
/// broadcasts.
/// </summary>
public class EventResponseManager : MonoBehaviour
{
    [SerializeField]
    private List<EventResponseWrapper> responses = new List<EventResponseWrapper>();

    private void Start()
    {
        foreach (EventResponseWrapper response in responses)
        {
            MonoBehaviour target = response.GetTargetComponent(gameObject);
            if (target == null)
            {
                Debug.LogWarning(name + " has no component for the event " + response.EventName);
                continue;
            }

            FieldInfo fieldInfo = target.GetType().GetField(response.EventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            EventBroadcaster broadcaster = fieldInfo == null ? null : fieldInfo.GetValue(target) as EventBroadcaster;
            if (broadcaster == null)
            {
                Debug.LogWarning(target.GetType().Name + " has no event named " + response.EventName);
                continue;
            }

            EventResponder responder = response.Clone(gameObject, GetInstanceID()).Responder;
            responder.GameObject = gameObject;
            broadcaster.AddListener((object data) => responder.HandleEvent(target, data as GenericEventArguments));
        }
    }
}
