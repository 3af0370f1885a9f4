// Stand-in for UnityEngine.Collider (3D): only the enabled flag; no 3D physics runs.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }
}
