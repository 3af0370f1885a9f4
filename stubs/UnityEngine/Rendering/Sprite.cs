// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot and pixels-per-unit, giving its local bounds.
namespace UnityEngine
{
    /// <summary>A blank sprite (Resources.Load placeholder) is 100 x 100 pixels at 100 per unit, pivot in the centre.</summary>
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        private Vector2 m_Pivot = new Vector2(50f, 50f);
        private float m_PixelsPerUnit = 100f;

        internal Sprite()
        {
        }

        /// <summary>The sprite's area of its texture, in pixels.</summary>
        public Rect rect
        {
            get { return m_Rect; }
        }

        public Rect textureRect
        {
            get { return m_Rect; }
        }

        /// <summary>The texture (a blank one of the rect's size for a placeholder sprite).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(
                        Mathf.Max(1, (int)(m_Rect.x + m_Rect.width)),
                        Mathf.Max(1, (int)(m_Rect.y + m_Rect.height)));
                }

                return m_Texture;
            }
        }

        /// <summary>Pivot in pixels from the rect's bottom left.</summary>
        public Vector2 pivot
        {
            get { return m_Pivot; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        /// <summary>Local-space bounds: the rect in units, placed so that the pivot is at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f);
                Vector3 center = new Vector3(
                    (m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit,
                    (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit,
                    0f);
                return new Bounds(center, size);
            }
        }
    }
}
