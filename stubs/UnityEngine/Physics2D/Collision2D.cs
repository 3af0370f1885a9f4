// Stand-in for UnityEngine.Collision2D and ContactPoint2D: what a 2D collision message carries.
namespace UnityEngine
{
    /// <summary>
    /// Seen from the receiver: collider is the other object's collider, gameObject the other
    /// body's object (or the other collider's when it has no body).
    /// </summary>
    public class Collision2D
    {
        private Collider2D m_Collider;
        private Collider2D m_OtherCollider;
        private Rigidbody2D m_Rigidbody;
        private Rigidbody2D m_OtherRigidbody;
        private ContactPoint2D[] m_Contacts;
        private Vector2 m_RelativeVelocity;

        internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody, Rigidbody2D otherRigidbody,
            ContactPoint2D[] contacts, Vector2 relativeVelocity)
        {
            m_Collider = collider;
            m_OtherCollider = otherCollider;
            m_Rigidbody = rigidbody;
            m_OtherRigidbody = otherRigidbody;
            m_Contacts = contacts;
            m_RelativeVelocity = relativeVelocity;
        }

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public GameObject gameObject
        {
            get
            {
                if (m_Rigidbody != null)
                {
                    return m_Rigidbody.gameObject;
                }
                return m_Collider != null ? m_Collider.gameObject : null;
            }
        }

        public ContactPoint2D[] contacts
        {
            get { return m_Contacts; }
        }

        /// <summary>The other body's velocity minus the receiver's, taken before the contact was resolved.</summary>
        public Vector2 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }

        internal Collider2D OtherCollider
        {
            get { return m_OtherCollider; }
        }

        internal Rigidbody2D Rigidbody
        {
            get { return m_Rigidbody; }
        }

        internal Rigidbody2D OtherRigidbody
        {
            get { return m_OtherRigidbody; }
        }
    }

    public struct ContactPoint2D
    {
        private Vector2 m_Point;
        private Vector2 m_Normal;

        internal ContactPoint2D(Vector2 point, Vector2 normal)
        {
            m_Point = point;
            m_Normal = normal;
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        /// <summary>Points from the other collider towards the receiver.</summary>
        public Vector2 normal
        {
            get { return m_Normal; }
        }
    }
}
