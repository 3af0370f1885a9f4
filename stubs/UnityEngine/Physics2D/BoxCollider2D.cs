// Stand-in for UnityEngine.BoxCollider2D: a box of size around offset.
using System;

namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// Tests use the upright box round the turned corners, unlike Unity, which tests the turned
        /// box itself.
        /// </summary>
        internal override void WorldBox(out float minX, out float minY, out float maxX, out float maxY)
        {
            ReadPose();
            float hx = m_Size.x * 0.5f;
            float hy = m_Size.y * 0.5f;
            Vector2 o = offset;
            minX = float.MaxValue;
            minY = float.MaxValue;
            maxX = float.MinValue;
            maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                float lx = o.x + ((i & 1) == 0 ? -hx : hx);
                float ly = o.y + ((i & 2) == 0 ? -hy : hy);
                float wx, wy;
                PoseToWorld(lx, ly, out wx, out wy);
                minX = Math.Min(minX, wx);
                minY = Math.Min(minY, wy);
                maxX = Math.Max(maxX, wx);
                maxY = Math.Max(maxY, wy);
            }
        }
    }
}
