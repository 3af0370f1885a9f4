// Stand-in for UnityEngine.PhysicsMaterial2D: a friction value used by the plain 2D physics.
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
        private float m_Friction = 0.4f;

        public PhysicsMaterial2D()
        {
        }

        public float friction
        {
            get { return m_Friction; }
            set { m_Friction = value; }
        }
    }
}
