// Stand-in for UnityEngine.PolygonCollider2D: a closed path of local points (ray casts, points and the physics step's contacts with boxes and circles test its outline).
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

        internal override bool ContainsPoint(float x, float y)
        {
            return InsideOutline(WorldPoints(m_Points), x, y);
        }

        /// <summary>A ray starting inside hits at distance 0, as a box does.</summary>
        internal override bool Raycast(float ox, float oy, float dx, float dy, float maxDistance, out float t, out float nx, out float ny)
        {
            Vector2[] outline = WorldPoints(m_Points);
            if (outline.Length > 2 && InsideOutline(outline, ox, oy))
            {
                t = 0f;
                nx = -dx;
                ny = -dy;
                return Physics2D.QueriesStartInColliders;
            }
            return RayOutline(outline, true, ox, oy, dx, dy, maxDistance, out t, out nx, out ny);
        }
    }
}
