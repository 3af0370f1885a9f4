// Stand-in for UnityEngine.UI.ScrollRect: a scroll view's content, viewport and scroll position, kept as state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private RectTransform m_Viewport;

        private Vector2 m_NormalizedPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        /// <summary>
        /// Only stored; Unity derives it from content and moves content when set.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }
    }
}
