// Stand-in for UnityEngine.AnimationClip and AnimationEvent: a clip's length, looping flag and its named events.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An animation clip. No curves are kept; the Animator stand-in only needs the clip's length,
    /// whether it loops, and the events that it sends to the animated GameObject.
    /// </summary>
    public sealed class AnimationClip : Object
    {
        private float m_Length = 1f;
        private bool m_IsLooping;
        private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        /// <summary>
        /// Length in seconds. A blank clip lasts 1 s. (Stand-in addition: the setter, so the host
        /// can give a clip the length that the asset would have.)
        /// </summary>
        public float length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        /// <summary>
        /// Whether a state playing this clip loops. (Stand-in addition: the setter, for the host.)
        /// </summary>
        public bool isLooping
        {
            get { return m_IsLooping; }
            set { m_IsLooping = value; }
        }

        /// <summary>The clip's events, ordered by time.</summary>
        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set
            {
                m_Events = new List<AnimationEvent>();
                if (value != null)
                {
                    foreach (AnimationEvent animationEvent in value)
                    {
                        AddEvent(animationEvent);
                    }
                }
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null)
            {
                return;
            }

            int index = m_Events.Count;
            while (index > 0 && m_Events[index - 1].time > evt.time)
            {
                index--;
            }

            m_Events.Insert(index, evt);
        }
    }

    /// <summary>
    /// A named call that a clip makes at a time: the Animator sends functionName to the components
    /// of its GameObject, with the parameter that matches the receiving method's parameter type.
    /// </summary>
    public sealed class AnimationEvent
    {
        public AnimationEvent()
        {
            functionName = string.Empty;
            stringParameter = string.Empty;
        }

        public string functionName { get; set; }

        public float time { get; set; }

        public string stringParameter { get; set; }

        public int intParameter { get; set; }

        public float floatParameter { get; set; }

        public Object objectReferenceParameter { get; set; }
    }
}
