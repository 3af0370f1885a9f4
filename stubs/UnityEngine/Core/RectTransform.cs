// Stand-in for UnityEngine.RectTransform: anchors, pivot and size as plain state over the Transform's local position.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set
            {
                Vector2 kept = anchoredPosition;
                anchorMinValue = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set
            {
                Vector2 kept = anchoredPosition;
                anchorMaxValue = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set
            {
                Vector2 kept = anchoredPosition;
                pivotValue = value;
                anchoredPosition = kept;
            }
        }

        /// <summary>Size minus the part the anchors stretch over the parent's rect.</summary>
        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        /// <summary>Pivot position relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                // This stub stores the local position and derives anchoredPosition from it, so a
                // change in the parent's rect moves anchoredPosition. Unity stores
                // anchoredPosition and moves the local position instead.
                return new Vector2(localPositionValue.x - reference.x, localPositionValue.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPositionValue = new Vector3(reference.x + value.x, reference.y + value.y, localPositionValue.z);
            }
        }

        /// <summary>Lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - sizeDeltaValue.x * pivotValue.x, a.y - sizeDeltaValue.y * pivotValue.y);
            }
            set
            {
                Vector2 max = offsetMax;
                sizeDeltaValue = new Vector2(max.x - value.x, max.y - value.y);
                anchoredPosition = new Vector2(value.x + sizeDeltaValue.x * pivotValue.x, value.y + sizeDeltaValue.y * pivotValue.y);
            }
        }

        /// <summary>Upper right corner relative to the upper right anchor.</summary>
        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + sizeDeltaValue.x * (1f - pivotValue.x), a.y + sizeDeltaValue.y * (1f - pivotValue.y));
            }
            set
            {
                Vector2 min = offsetMin;
                sizeDeltaValue = new Vector2(value.x - min.x, value.y - min.y);
                anchoredPosition = new Vector2(min.x + sizeDeltaValue.x * pivotValue.x, min.y + sizeDeltaValue.y * pivotValue.y);
            }
        }

        /// <summary>The rectangle in local space, the pivot at the origin.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = sizeDeltaValue.x + parentRect.width * (anchorMaxValue.x - anchorMinValue.x);
                float height = sizeDeltaValue.y + parentRect.height * (anchorMaxValue.y - anchorMinValue.y);
                return new Rect(-pivotValue.x * width, -pivotValue.y * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parentRef as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // Where anchoredPosition is measured from, in the parent's local space.
        private Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            float fx = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
            float fy = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
            return new Vector2(p.x + p.width * fx, p.y + p.height * fy);
        }
    }
}
