// Stand-in for UnityEngine.PolygonCollider2D: a closed path of local points (tested by its box).
namespace UnityEngine
{
    public sealed class PolygonCollider2D : Collider2D
    {
        private Vector2[] m_Points = new Vector2[]
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        /// <summary>Copied on get and set, as Unity does.</summary>
        public Vector2[] points
        {
            get { return m_Points == null ? new Vector2[0] : (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override void WorldBox(out float minX, out float minY, out float maxX, out float maxY)
        {
            WorldBoxOfPoints(m_Points, out minX, out minY, out maxX, out maxY);
        }
    }
}
