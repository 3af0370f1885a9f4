using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DaltaFen.Helper;

namespace DaltaFen.Events
{
    /// <summary>
    /// A component that will register events and their
    /// responses during the start methods of scene components
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        // Internal logic
        [SerializeField]
        private List<RegisteredEvent> registeredEvents = new List<RegisteredEvent>();

        /// <summary>
        /// Returns the live list rather than a copy, so entries read here always match what Start
        /// registered from.
        /// </summary>
        public System.Collections.Generic.IEnumerable<RegisteredEvent> RegisteredEvents { get { return registeredEvents; } }

        /// <summary>
        /// Add a new event to the events and responses
        /// </summary>
        /// <param name="newEvent"></param>
        public void AddNewEvent(RegisteredEvent newEvent)
        {
            registeredEvents.Add(newEvent);
        }

        /// <summary>
        /// Remove an event from the list
        /// </summary>
        /// <param name="e"></param>
        public void RemoveEvent(RegisteredEvent e)
        {
            // Only drops the entry from the list; handlers already attached in Start stay attached
            // to the component's event.
            registeredEvents.Remove(e);
        }
        
        /// <summary>
        /// Registration happens once, here, so events added with AddNewEvent after Start are never
        /// hooked up.
        /// </summary>
        private void Start()
        {
            RegisterEvents();
        }
        
        private void RegisterEvents()
        {
            // Loop through all the registered events
            foreach (RegisteredEvent e in registeredEvents)
            {
                // The event is looked up by name on the runtime type of the component, so an event
                // declared on a subclass is found too.
                System.Reflection.EventInfo eventInfo = e.Component.GetType().GetEvent(e.EventName);

                foreach(EventResponder responder in e.Responders)
                {
                    // One handler is added per responder, so a responder listed twice runs twice
                    // each time the event fires.
                    ComponentUtilities.AddEventHandler(eventInfo, e.Component, new Action(responder.Action));
                }
            }
        }

        [System.Serializable]
        public class RegisteredEvent
        {
            [SerializeField]
            public MonoBehaviour Component;

            [SerializeField]
            public string EventName;

            [SerializeField]
            public List<EventResponder> Responders;
        }
    }
}
