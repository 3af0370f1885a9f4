using UnityEngine;

namespace DaltaFen.Events
{
    /// <summary>
    /// One response to an event registered with an EventManager, which calls Action each time the
    /// event fires.
    /// </summary>
    public abstract class EventResponder : ScriptableObject
    {
        /// <summary>
        /// The object the response belongs to, set where the responder is set up.
        /// </summary>
        public GameObject gameobject;

        /// <summary>
        /// The responder's path in the editor's add menu, e.g. "Sound/Play Sound".
        /// </summary>
        public abstract string MenuItem { get; }

        public abstract void Action();
    }
}
