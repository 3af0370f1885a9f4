// Stand-in for UnityEngine.CircleCollider2D: a circle of radius around offset (tested by its box; against polygon and edge outlines as a circle).
using System;

namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override void WorldBox(out float minX, out float minY, out float maxX, out float maxY)
        {
            ReadPose();
            float cx, cy;
            Vector2 o = offset;
            PoseToWorld(o.x, o.y, out cx, out cy);
            float r = Math.Abs(m_Radius) * PoseScale;
            minX = cx - r;
            minY = cy - r;
            maxX = cx + r;
            maxY = cy + r;
        }
    }
}
