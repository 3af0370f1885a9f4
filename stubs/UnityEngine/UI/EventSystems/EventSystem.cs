// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and the selected UI object.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // Enabled event systems in the order they were enabled; the first is current.
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        [SerializeField]
        private GameObject m_FirstSelected;

        private GameObject currentSelected;
        private bool alreadySelecting;
        // Set on the first Update as current, when the engine's input module would activate.
        private bool moduleActive;

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
            set
            {
                int index = enabledSystems.IndexOf(value);
                if (index >= 0)
                {
                    enabledSystems.RemoveAt(index);
                    enabledSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return currentSelected; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        // Selecting the object that is already selected does nothing. The old object's Selectables
        // are told they lost the selection, then the new object's that they got it.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }

            alreadySelecting = true;
            try
            {
                if (selected == currentSelected)
                {
                    return;
                }

                GameObject old = currentSelected;
                if (old != null)
                {
                    foreach (Selectable s in old.GetComponents<Selectable>())
                    {
                        s.OnDeselectInternal();
                    }
                }

                currentSelected = selected;
                if (selected != null)
                {
                    foreach (Selectable s in selected.GetComponents<Selectable>())
                    {
                        s.OnSelectInternal();
                    }
                }
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        internal bool alreadySelectingInternal
        {
            get { return alreadySelecting; }
        }

        // Presses the selected object, as the engine's input module does on "Submit".
        internal void Submit()
        {
            if (currentSelected == null)
            {
                return;
            }
            foreach (Selectable s in currentSelected.GetComponents<Selectable>())
            {
                s.OnSubmitInternal();
            }
        }

        // Moves the selection (or steps a slider), as the engine's input module does on an arrow key.
        internal void Move(MoveDirection direction)
        {
            if (currentSelected == null)
            {
                return;
            }
            foreach (Selectable s in currentSelected.GetComponents<Selectable>())
            {
                s.OnMoveInternal(direction);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
            if (enabledSystems.Count > 1)
            {
                Debug.LogWarning("There are " + enabledSystems.Count + " event systems in the scene. Please ensure there is always exactly one event system in the scene");
            }
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            moduleActive = false;
            base.OnDisable();
        }

        // The input navigation itself is the game's (UIInputManager). Only the module's activation
        // is kept: it selects firstSelectedGameObject when nothing is selected yet.
        private void Update()
        {
            if (current != this)
            {
                return;
            }
            if (!moduleActive)
            {
                moduleActive = true;
                if (currentSelected == null && m_FirstSelected != null)
                {
                    SetSelectedGameObject(m_FirstSelected);
                }
            }
        }
    }
}
