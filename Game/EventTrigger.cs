/*
 * Base for components that run Action when an event on another component fires. Start looks up
 * eventName on behaviour by reflection: a C# event gets Action added as a handler, otherwise a
 * field of that name, public or not, is read as an EventBroadcaster and Action is added as its
 * listener. Subclasses that override Start must call base.Start for this wiring to happen.
 */
using UnityEngine;
using System.Reflection;

public abstract class EventTrigger : MonoBehaviour
{

    //The component this event is attached to
    [SerializeField()]
    [HideInInspector()]
    [Tooltip("The component that the event is attached to")]
    private MonoBehaviour behaviour;

    //The name of the event
    [SerializeField()]
    [HideInInspector()]
    [Tooltip("The name of the event on the behaviour")]
    private string eventName;

    public MonoBehaviour Behaviour
    {
        get { return behaviour; }
        set { behaviour = value; }
    }

    public string EventName
    {
        get { return eventName; }
        set { eventName = value; }
    }

    public abstract void Action();

    protected virtual void Start()
    {
        if (behaviour != null)
        {
            EventInfo eventInfo = behaviour.GetType().GetEvent(eventName);
            if (eventInfo != null)
            {
                //Subscribe the action to the event
                ComponentUtilities.AddEventHandler(behaviour.GetType().GetEvent(eventName), Behaviour, (System.Action)Action);
                return;
            }

            //Otherwise, see if we have an EventBroadcaster
            FieldInfo fieldInfo = behaviour.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Nothing is subscribed when behaviour is unset or neither an event nor a field
            // matches the name.
            if (fieldInfo != null)
            {
                EventBroadcaster broadcaster = (EventBroadcaster)(fieldInfo.GetValue(behaviour));
                broadcaster.AddListener(Action);
            }
        }
    }
}
