// Stand-in for UnityEngine.EdgeCollider2D: a line of local points (ray casts and the physics step's contacts with boxes and circles test the line, which holds no point inside).
namespace UnityEngine
{
    public sealed class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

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

        internal override bool ContainsPoint(float x, float y)
        {
            return false;
        }

        internal override bool Raycast(float ox, float oy, float dx, float dy, float maxDistance, out float t, out float nx, out float ny)
        {
            return RayOutline(WorldPoints(m_Points), false, ox, oy, dx, dy, maxDistance, out t, out nx, out ny);
        }
    }
}
