// Stand-in for UnityEngine.UI layout groups (LayoutGroup, HorizontalOrVerticalLayoutGroup, Horizontal/VerticalLayoutGroup):
// the vertical group places its active children one under the other each frame; the horizontal one keeps its settings only.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        private RectOffset m_Padding = new RectOffset(0, 0, 0, 0);

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private float m_Spacing;
        [SerializeField]
        private bool m_ChildForceExpandHeight = true;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        public bool childForceExpandHeight
        {
            get { return m_ChildForceExpandHeight; }
            set { m_ChildForceExpandHeight = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Each active RectTransform child gets a slot of its height (plus an equal share of the spare
        // height when childForceExpandHeight), from the top of the group's rect less the top padding
        // down, spacing between slots; the child's top edge sits at its slot's top. x is left as it is.
        private void LateUpdate()
        {
            RectTransform group = transform as RectTransform;
            if (group == null)
            {
                return;
            }
            List<RectTransform> children = new List<RectTransform>();
            float total = 0f;
            foreach (Transform child in transform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && child.gameObject.activeSelf)
                {
                    children.Add(rect);
                    total += rect.rect.height;
                }
            }
            if (children.Count == 0)
            {
                return;
            }
            total += spacing * (children.Count - 1);
            Rect area = group.rect;
            float spare = area.height - padding.top - padding.bottom - total;
            float extra = childForceExpandHeight && spare > 0f ? spare / children.Count : 0f;
            float top = area.y + area.height - padding.top;
            foreach (RectTransform child in children)
            {
                float height = child.rect.height;
                Vector3 position = child.localPosition;
                child.localPosition = new Vector3(position.x, top - height * (1f - child.pivot.y), position.z);
                top -= height + extra + spacing;
            }
        }
    }
}
