// Stand-in for UnityEngine.UI.Slider: a value kept within minValue..maxValue (whole numbers if asked); a change invokes onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue = 0f;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private bool m_WholeNumbers = false;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value)
                {
                    return;
                }
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value)
                {
                    return;
                }
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers == value)
                {
                    return;
                }
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? (float)Math.Round(m_Value, MidpointRounding.ToEven) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get
            {
                // Exact equality; Unity also returns 0 when the limits are only approximately
                // equal.
                if (m_MinValue == m_MaxValue)
                {
                    return 0f;
                }
                float t = (value - m_MinValue) / (m_MaxValue - m_MinValue);
                return t < 0f ? 0f : (t > 1f ? 1f : t);
            }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(float input)
        {
            // Orders the limits, so 3 with min 5 and max 1 stays 3; Unity's clamp gives 5. No fill
            // or handle moves.
            float low = Math.Min(m_MinValue, m_MaxValue);
            float high = Math.Max(m_MinValue, m_MaxValue);
            float newValue = input < low ? low : (input > high ? high : input);
            if (m_WholeNumbers)
            {
                newValue = (float)Math.Round(newValue, MidpointRounding.ToEven);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }

        // Left/Right step the value by a tenth of the range (1 for whole numbers); Up/Down navigate.
        internal override void OnMoveInternal(MoveDirection direction)
        {
            if (!IsActiveInternal() || !IsInteractable())
            {
                base.OnMoveInternal(direction);
                return;
            }
            // Steps on any Left/Right; Unity steps only along the slider's axis and when no
            // neighbour lies that way.
            float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            if (direction == MoveDirection.Left)
            {
                Set(value - step);
            }
            else if (direction == MoveDirection.Right)
            {
                Set(value + step);
            }
            else
            {
                base.OnMoveInternal(direction);
            }
        }
    }
}
