// Stand-in for UnityEngine.UI.Toggle: an on/off Selectable; changing isOn invokes onValueChanged, Submit flips it.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                // Unlike Unity, no ToggleGroup can force this on or switch other toggles off.
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        internal override void OnSubmitInternal()
        {
            if (!IsActiveInternal() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
