// Stand-in for UnityEngine.RaycastHit2D: the result of a 2D ray or line cast.
namespace UnityEngine
{
    /// <summary>
    /// Holds the collider, body, point, normal and distance of a hit; unlike Unity, normal and
    /// distance are internal here, not public properties.
    /// </summary>
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Rigidbody2D m_Rigidbody;
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private float m_Distance;

        internal RaycastHit2D(Collider2D collider, Rigidbody2D body, Vector2 point, Vector2 normal, float distance)
        {
            m_Collider = collider;
            m_Rigidbody = body;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Rigidbody2D rigidbody
        {
            get { return m_Rigidbody; }
        }

        public Vector2 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        internal Vector2 Normal
        {
            get { return m_Normal; }
        }

        internal float Distance
        {
            get { return m_Distance; }
        }

        /// <summary>True when something was hit.</summary>
        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }
}
