// Stand-in for UnityEngine.UI.Dropdown: options, the chosen value, and a "Dropdown List" child of item Toggles while shown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;
            [SerializeField]
            private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private const string ListName = "Dropdown List";
        // Spacing of the shown items, so that they also sit one under another.
        private const float ItemHeight = 20f;

        [SerializeField]
        private Text m_CaptionText;
        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        private GameObject shownList;

        public Text captionText
        {
            get { return m_CaptionText; }
            set { m_CaptionText = value; RefreshShownValue(); }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value; RefreshShownValue(); }
        }

        // Kept within the options; a change refreshes the caption and invokes onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                int clamped = value;
                if (clamped > m_Options.Count - 1)
                {
                    clamped = m_Options.Count - 1;
                }
                if (clamped < 0)
                {
                    clamped = 0;
                }
                if (clamped == m_Value)
                {
                    return;
                }
                m_Value = clamped;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // Shows the chosen option's text in captionText.
        public void RefreshShownValue()
        {
            if (m_CaptionText == null)
            {
                return;
            }
            // Unity clamps the value into the options and also sets the caption image; this stub
            // does neither, so a value past the list (3 after the options shrink to two) shows an
            // empty caption.
            if (m_Value >= 0 && m_Value < m_Options.Count)
            {
                m_CaptionText.text = m_Options[m_Value].text ?? string.Empty;
            }
            else
            {
                m_CaptionText.text = string.Empty;
            }
        }

        // Builds the child "Dropdown List" / "Viewport" / "Content" with one item per option, named
        // "Item <i>: <text>", each a Toggle that is on for the current value; items link up and
        // down to each other. Turning an item's toggle chooses that option and hides the list.
        public void Show()
        {
            if (!IsActiveInternal() || !IsInteractable() || shownList != null)
            {
                return;
            }

            // Unity instantiates the list from the dropdown's Template child and puts a blocker
            // behind it, while this stub builds bare GameObjects, so no template is needed.
            shownList = new GameObject(ListName);
            shownList.transform.SetParent(transform);
            shownList.transform.localPosition = Vector3.zero;
            GameObject viewport = new GameObject("Viewport");
            viewport.transform.SetParent(shownList.transform);
            viewport.transform.localPosition = Vector3.zero;
            GameObject content = new GameObject("Content");
            content.transform.SetParent(viewport.transform);
            content.transform.localPosition = Vector3.zero;

            List<Toggle> items = new List<Toggle>();
            for (int i = 0; i < m_Options.Count; i++)
            {
                OptionData data = m_Options[i];
                GameObject item = new GameObject("Item " + i + (data.text != null ? ": " + data.text : ""));
                item.transform.SetParent(content.transform);
                item.transform.localPosition = new Vector3(0f, -ItemHeight * (i + 1), 0f);

                GameObject label = new GameObject("Item Label");
                label.transform.SetParent(item.transform);
                label.transform.localPosition = Vector3.zero;
                label.AddComponent<Text>().text = data.text ?? string.Empty;

                Toggle toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(toggle, index));
                items.Add(toggle);
            }

            for (int i = 0; i < items.Count; i++)
            {
                Navigation nav = new Navigation();
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnUp = i > 0 ? items[i - 1] : null;
                nav.selectOnDown = i < items.Count - 1 ? items[i + 1] : null;
                items[i].navigation = nav;
            }
        }

        // Removes the shown list (at the end of the frame) and selects the dropdown again.
        public void Hide()
        {
            if (shownList != null)
            {
                // Unity fades the list out for a short time before destroying it, while this stub
                // destroys it at once and has no blocker to remove.
                Object.Destroy(shownList);
            }
            shownList = null;
            Select();
        }

        private void OnSelectItem(Toggle toggle, int index)
        {
            if (shownList == null)
            {
                return;
            }
            if (!toggle.isOn)
            {
                toggle.isOn = true;
                return;
            }
            value = index;
            Hide();
        }

        internal override void OnSubmitInternal()
        {
            Show();
        }
    }
}
