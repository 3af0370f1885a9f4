// Stand-in for UnityEngine.UI.Selectable: interactable UI element with selection and up/down/left/right navigation.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        // Every enabled Selectable on an active GameObject, filled from OnEnable/OnDisable.
        private static readonly List<Selectable> activeSelectables = new List<Selectable>();

        [SerializeField]
        private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField]
        private bool m_Interactable = true;

        private bool hasSelection;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        // Making the selected object non-interactable clears the selection.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                EventSystem system = EventSystem.current;
                if (!m_Interactable && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        /// <summary>
        /// Ignores CanvasGroups: Unity also returns false when an enclosing CanvasGroup has
        /// interactable turned off.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelectingInternal)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnUp;
            }
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
            {
                return FindSelectable(0f, 1f);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnDown;
            }
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
            {
                return FindSelectable(0f, -1f);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnLeft;
            }
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
            {
                return FindSelectable(-1f, 0f);
            }
            return null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return m_Navigation.selectOnRight;
            }
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
            {
                return FindSelectable(1f, 0f);
            }
            return null;
        }

        // Automatic navigation: among the other active, interactable Selectables that navigate, the one
        // whose world position lies in the given direction, scored by (distance along the direction)
        // / (squared distance), so near and well-aligned ones win.
        private Selectable FindSelectable(float dirX, float dirY)
        {
            // Measures from this transform's position with an unrotated direction. Unity instead
            // rotates the direction by the transform, and measures from the point on this rect's
            // edge to each candidate rect's centre.
            Vector3 origin = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            for (int i = 0; i < activeSelectables.Count; i++)
            {
                Selectable candidate = activeSelectables[i];
                if (candidate == null || candidate == this)
                {
                    continue;
                }
                if (!candidate.IsInteractable() || candidate.m_Navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 p = candidate.transform.position;
                float dx = p.x - origin.x;
                float dy = p.y - origin.y;
                float dz = p.z - origin.z;
                float along = dirX * dx + dirY * dy;
                if (along <= 0f)
                {
                    continue;
                }
                float score = along / (dx * dx + dy * dy + dz * dz);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = candidate;
                }
            }
            return best;
        }

        internal virtual void OnSelectInternal()
        {
            // Only sets the flag; Unity also switches the element to its selected colour or sprite
            // transition.
            hasSelection = true;
        }

        internal virtual void OnDeselectInternal()
        {
            hasSelection = false;
        }

        // What pressing Submit on this element does; nothing for a plain Selectable.
        internal virtual void OnSubmitInternal()
        {
        }

        // What an arrow key does on this element: move the selection to the neighbour in that direction.
        internal virtual void OnMoveInternal(MoveDirection direction)
        {
            Selectable next = null;
            switch (direction)
            {
                case MoveDirection.Up:
                    next = FindSelectableOnUp();
                    break;
                case MoveDirection.Down:
                    next = FindSelectableOnDown();
                    break;
                case MoveDirection.Left:
                    next = FindSelectableOnLeft();
                    break;
                case MoveDirection.Right:
                    next = FindSelectableOnRight();
                    break;
            }
            if (next != null && next.IsActiveInternal())
            {
                next.Select();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            activeSelectables.Remove(this);
            activeSelectables.Add(this);
        }

        protected override void OnDisable()
        {
            activeSelectables.Remove(this);
            base.OnDisable();
        }
    }
}
