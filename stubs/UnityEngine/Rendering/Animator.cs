// Stand-in for UnityEngine.Animator (+ state/clip info and parameters): keeps parameters and plays declared states, sending their clips' events.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        private int m_FullPathHash;
        private int m_ShortNameHash;
        private float m_NormalizedTime;
        private float m_Length;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length)
        {
            m_FullPathHash = fullPathHash;
            m_ShortNameHash = shortNameHash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        public int fullPathHash
        {
            get { return m_FullPathHash; }
        }

        public int shortNameHash
        {
            get { return m_ShortNameHash; }
        }

        /// <summary>Whole part = completed loops; a non-looping state keeps counting past 1 while it holds its end.</summary>
        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float length
        {
            get { return m_Length; }
        }

        /// <summary>True for the state's short name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash != 0 && (hash == m_FullPathHash || hash == m_ShortNameHash);
        }
    }

    public struct AnimatorClipInfo
    {
        private AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    /// <summary>
    /// One layer, no blending. There is no controller asset: the host declares the states
    /// (AddState), parameters (AddParameter) and trigger/bool transitions (AddTransition) that the
    /// scene's controller would have. The first declared state is the default state and plays at
    /// once. While a state plays, its normalized time advances with scaled time times speed, and each
    /// clip event whose time is passed is sent to the components of this GameObject.
    /// </summary>
    public class Animator : Behaviour
    {
        private const string LayerName = "Base Layer.";

        // Plain lists, so that Instantiate copies them for the clone.
        private List<string> stateNames = new List<string>();
        private List<AnimationClip> stateClips = new List<AnimationClip>();
        private List<string> parameterNames = new List<string>();
        private List<AnimatorControllerParameterType> parameterTypes = new List<AnimatorControllerParameterType>();
        private List<float> parameterValues = new List<float>();
        private List<string> transitionParameters = new List<string>();
        private List<string> transitionStates = new List<string>();

        private int currentState = -1;
        private float currentTime;
        private int stateGeneration;
        private float speedValue = 1f;
        private bool initialised;

        public bool isInitialized
        {
            get { return initialised; }
        }

        public float speed
        {
            get { return speedValue; }
            set { speedValue = value; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                AnimatorControllerParameter[] result = new AnimatorControllerParameter[parameterNames.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new AnimatorControllerParameter { name = parameterNames[i], type = parameterTypes[i] };
                }

                return result;
            }
        }

        // ---- Stand-in additions (not Unity API): what the controller asset would declare. ----

        /// <summary>
        /// Stand-in addition: declares (or replaces the clip of) a state. The first state declared is
        /// the default state and starts playing at once. A null clip makes a 1 s state with no events.
        /// </summary>
        public void AddState(string name, AnimationClip clip)
        {
            int index = stateNames.IndexOf(name);
            if (index >= 0)
            {
                stateClips[index] = clip;
                return;
            }

            stateNames.Add(name);
            stateClips.Add(clip);
            if (currentState < 0)
            {
                StartState(stateNames.Count - 1, 0f);
            }
        }

        /// <summary>Stand-in addition: declares a controller parameter (value 0 / false).</summary>
        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            if (parameterNames.IndexOf(name) < 0)
            {
                parameterNames.Add(name);
                parameterTypes.Add(type);
                parameterValues.Add(0f);
            }
        }

        /// <summary>
        /// Stand-in addition: from any state, a set trigger (consumed) or a bool that is true moves
        /// the animator to the given state at its next update.
        /// </summary>
        public void AddTransition(string parameter, string state)
        {
            transitionParameters.Add(parameter);
            transitionStates.Add(state);
        }

        // ---- Unity API ----

        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }

            // CRC-32 of the UTF-16 code units' low bytes (names are ASCII).
            uint crc = 0xFFFFFFFFu;
            foreach (char c in name)
            {
                crc ^= (byte)c;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }

            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value)
        {
            SetParameter(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        }

        public bool GetBool(string name)
        {
            int index = parameterNames.IndexOf(name);
            return index >= 0 && parameterValues[index] != 0f;
        }

        public void SetFloat(string name, float value)
        {
            SetParameter(name, AnimatorControllerParameterType.Float, value);
        }

        public void SetInteger(string name, int value)
        {
            SetParameter(name, AnimatorControllerParameterType.Int, value);
        }

        public void SetTrigger(string name)
        {
            SetParameter(name, AnimatorControllerParameterType.Trigger, 1f);
        }

        /// <summary>
        /// Plays a state. A normalizedTime of -Infinity keeps the time when the state already plays,
        /// else starts at 0. An unknown name declares an empty 1 s state of that name (stand-in leniency).
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = stateNames.IndexOf(stateName);
            if (index < 0)
            {
                stateNames.Add(stateName);
                stateClips.Add(null);
                index = stateNames.Count - 1;
            }

            PlayIndex(index, normalizedTime);
        }

        /// <summary>
        /// Plays the state with this short-name or full-path hash. Hash 0 means the current state
        /// (the default state if none plays), restarted from the beginning unless a time is given.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash == 0)
            {
                int index = currentState >= 0 ? currentState : (stateNames.Count > 0 ? 0 : -1);
                if (index >= 0)
                {
                    StartState(index, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
                }

                return;
            }

            for (int i = 0; i < stateNames.Count; i++)
            {
                if (StringToHash(stateNames[i]) == stateNameHash || StringToHash(LayerName + stateNames[i]) == stateNameHash)
                {
                    PlayIndex(i, normalizedTime);
                    return;
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (currentState < 0)
            {
                return default(AnimatorStateInfo);
            }

            string name = stateNames[currentState];
            return new AnimatorStateInfo(StringToHash(LayerName + name), StringToHash(name), currentTime, StateLength(currentState));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (currentState < 0 || stateClips[currentState] == null)
            {
                return new AnimatorClipInfo[0];
            }

            return new AnimatorClipInfo[] { new AnimatorClipInfo(stateClips[currentState]) };
        }

        /// <summary>States switch at once; there is never a transition in progress.</summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        // ---- Engine side ----

        private void OnEnable()
        {
            initialised = true;
        }

        private void OnDisable()
        {
            initialised = false;
        }

        private void Update()
        {
            ApplyTransitions();
            if (currentState < 0)
            {
                return;
            }

            float delta = Time.deltaTime * speedValue;
            if (delta <= 0f)
            {
                return;
            }

            int state = currentState;
            float length = StateLength(state);
            float previous = currentTime;
            float next = previous + delta / length;
            currentTime = next;
            FireEvents(stateClips[state], length, previous, next);
        }

        private void SetParameter(string name, AnimatorControllerParameterType type, float value)
        {
            int index = parameterNames.IndexOf(name);
            if (index < 0)
            {
                AddParameter(name, type);
                index = parameterNames.Count - 1;
            }

            parameterValues[index] = value;
        }

        private void PlayIndex(int index, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (index == currentState)
                {
                    return;
                }

                normalizedTime = 0f;
            }

            StartState(index, normalizedTime);
        }

        private void StartState(int index, float normalizedTime)
        {
            currentState = index;
            currentTime = normalizedTime;
            stateGeneration++;
        }

        private float StateLength(int index)
        {
            AnimationClip clip = stateClips[index];
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        private void ApplyTransitions()
        {
            for (int i = 0; i < transitionParameters.Count; i++)
            {
                int parameter = parameterNames.IndexOf(transitionParameters[i]);
                int state = stateNames.IndexOf(transitionStates[i]);
                if (parameter < 0 || state < 0 || parameterValues[parameter] == 0f)
                {
                    continue;
                }

                if (parameterTypes[parameter] == AnimatorControllerParameterType.Trigger)
                {
                    parameterValues[parameter] = 0f;
                    StartState(state, 0f);
                }
                else if (parameterTypes[parameter] == AnimatorControllerParameterType.Bool && state != currentState)
                {
                    StartState(state, 0f);
                }
            }
        }

        /// <summary>Sends each event whose normalized position lies in [previous, next).</summary>
        private void FireEvents(AnimationClip clip, float length, float previous, float next)
        {
            if (clip == null)
            {
                return;
            }

            AnimationEvent[] clipEvents = clip.events;
            if (clipEvents.Length == 0)
            {
                return;
            }

            int generation = stateGeneration;
            int firstCycle = clip.isLooping ? (int)Math.Floor(previous) : 0;
            int lastCycle = clip.isLooping ? (int)Math.Floor(next) : 0;
            for (int cycle = Math.Max(firstCycle, 0); cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent animationEvent in clipEvents)
                {
                    float position = cycle + animationEvent.time / length;
                    if (position >= previous && position < next)
                    {
                        SendEvent(animationEvent);
                        if (generation != stateGeneration || this == null)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls functionName (public or not, 0 or 1 parameter) on every component of this
        /// GameObject, as SendMessage with DontRequireReceiver does; the argument is the event's
        /// parameter that fits the method's parameter type.
        /// </summary>
        private void SendEvent(AnimationEvent animationEvent)
        {
            if (string.IsNullOrEmpty(animationEvent.functionName))
            {
                return;
            }

            foreach (Component component in GetComponents<Component>())
            {
                if (component == null)
                {
                    continue;
                }

                MethodInfo method = FindEventMethod(component.GetType(), animationEvent.functionName);
                if (method == null)
                {
                    continue;
                }

                ParameterInfo[] methodParameters = method.GetParameters();
                object[] arguments = methodParameters.Length == 0
                    ? null
                    : new object[] { EventArgument(animationEvent, methodParameters[0].ParameterType) };
                // Like any message: an exception is logged and the other receivers still get the event.
                Messages.Invoke(component, method, arguments);
            }
        }

        private static MethodInfo FindEventMethod(Type type, string name)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(Flags))
                {
                    if (method.Name == name && method.GetParameters().Length <= 1 && !method.ContainsGenericParameters)
                    {
                        return method;
                    }
                }
            }

            return null;
        }

        private static object EventArgument(AnimationEvent animationEvent, Type parameterType)
        {
            if (parameterType == typeof(float))
            {
                return animationEvent.floatParameter;
            }

            if (parameterType == typeof(int))
            {
                return animationEvent.intParameter;
            }

            if (parameterType == typeof(string))
            {
                return animationEvent.stringParameter;
            }

            if (parameterType == typeof(AnimationEvent))
            {
                return animationEvent;
            }

            if (parameterType.IsEnum)
            {
                return Enum.ToObject(parameterType, animationEvent.intParameter);
            }

            object reference = animationEvent.objectReferenceParameter;
            if (reference != null && parameterType.IsInstanceOfType(reference))
            {
                return reference;
            }

            return parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
        }
    }
}
