// Stand-in for UnityEngine.UI.Button: a Selectable whose press (Submit) invokes onClick.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Only invokes onClick; Unity also plays the pressed-state transition on submit.
        /// </summary>
        internal override void OnSubmitInternal()
        {
            if (!IsActiveInternal() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }
    }
}
