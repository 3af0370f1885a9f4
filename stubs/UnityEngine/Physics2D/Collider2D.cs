// Stand-in for UnityEngine.Collider2D: a 2D shape tested by its axis-aligned world bounds (ray casts, points and contacts with boxes and circles: polygons and edges by their outline).
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private bool m_IsTrigger;
        private Vector2 m_Offset;
        private PhysicsMaterial2D m_SharedMaterial;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        public PhysicsMaterial2D sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; }
        }

        /// <summary>The world-space axis-aligned box around the shape (z: the object's z, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                float minX, minY, maxX, maxY;
                WorldBox(out minX, out minY, out maxX, out maxY);
                float z = transform.position.z;
                return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, z), new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        /// <summary>True when the point lies inside the shape of an enabled collider on an active object.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            return IsLive && ContainsPoint(point.x, point.y);
        }

        /// <summary>Whether the world point lies in the shape: its world box for the base shapes.</summary>
        internal virtual bool ContainsPoint(float x, float y)
        {
            float minX, minY, maxX, maxY;
            WorldBox(out minX, out minY, out maxX, out maxY);
            return x >= minX && x <= maxX && y >= minY && y <= maxY;
        }

        /// <summary>
        /// Where a ray (unit direction, or zero for a point) first meets the shape within maxDistance,
        /// and the surface normal there: the world box for the base shapes.
        /// </summary>
        internal virtual bool Raycast(float ox, float oy, float dx, float dy, float maxDistance, out float t, out float nx, out float ny)
        {
            float minX, minY, maxX, maxY;
            WorldBox(out minX, out minY, out maxX, out maxY);
            return Physics2D.RayBox(ox, oy, dx, dy, maxDistance, minX, minY, maxX, maxY, out t, out nx, out ny);
        }

        /// <summary>The local points (plus offset) in world space.</summary>
        internal Vector2[] WorldPoints(Vector2[] points)
        {
            ReadPose();
            Vector2[] world = new Vector2[points == null ? 0 : points.Length];
            for (int i = 0; i < world.Length; i++)
            {
                float wx, wy;
                PoseToWorld(points[i].x + m_Offset.x, points[i].y + m_Offset.y, out wx, out wy);
                world[i] = new Vector2(wx, wy);
            }
            return world;
        }

        /// <summary>Even-odd test of a world point against a closed outline.</summary>
        internal static bool InsideOutline(Vector2[] outline, float x, float y)
        {
            bool inside = false;
            for (int i = 0, j = outline.Length - 1; i < outline.Length; j = i++)
            {
                Vector2 a = outline[i];
                Vector2 b = outline[j];
                if ((a.y > y) != (b.y > y) && x < a.x + (y - a.y) * (b.x - a.x) / (b.y - a.y))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// The nearest crossing of a ray (unit direction) with the segments of a world outline (closed:
        /// the last point joins the first) within maxDistance; the normal faces back along the ray.
        /// </summary>
        internal static bool RayOutline(Vector2[] outline, bool closed, float ox, float oy, float dx, float dy, float maxDistance, out float t, out float nx, out float ny)
        {
            t = float.PositiveInfinity;
            nx = 0f;
            ny = 0f;
            int segments = closed ? outline.Length : outline.Length - 1;
            for (int i = 0; i < segments; i++)
            {
                Vector2 a = outline[i];
                Vector2 b = outline[(i + 1) % outline.Length];
                float ex = b.x - a.x;
                float ey = b.y - a.y;
                float denominator = dx * ey - dy * ex;
                if (Math.Abs(denominator) < 1e-12f)
                {
                    continue;
                }
                float qx = a.x - ox;
                float qy = a.y - oy;
                float along = (qx * ey - qy * ex) / denominator;
                float s = (qx * dy - qy * dx) / denominator;
                if (s < 0f || s > 1f || along < 0f || along > maxDistance || along >= t)
                {
                    continue;
                }
                float length = (float)Math.Sqrt(ex * ex + ey * ey);
                float sign = ey * dx - ex * dy > 0f ? -1f : 1f;
                t = along;
                nx = sign * ey / length;
                ny = -sign * ex / length;
            }
            return !float.IsPositiveInfinity(t);
        }

        /// <summary>Enabled, on an active object, and not on an unsimulated body.</summary>
        internal bool IsLive
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Rigidbody2D body = AttachedBody;
                return body == null || body.simulated;
            }
        }

        /// <summary>The Rigidbody2D on this object or its nearest parent that has one.</summary>
        internal Rigidbody2D AttachedBody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        internal float Friction
        {
            get { return m_SharedMaterial != null ? m_SharedMaterial.friction : 0.4f; }
        }

        /// <summary>World axis-aligned box of the shape; the base shape is the bare point at offset.</summary>
        internal virtual void WorldBox(out float minX, out float minY, out float maxX, out float maxY)
        {
            float x, y;
            LocalToWorld(m_Offset.x, m_Offset.y, out x, out y);
            minX = maxX = x;
            minY = maxY = y;
        }

        // Pose of the transform, read once per box: position, accumulated scale, and the x/y
        // plane part of the world rotation (a y turn of 180 degrees mirrors x, as in Unity).
        private float m_PoseX, m_PoseY, m_PoseScaleX, m_PoseScaleY, m_PoseM00, m_PoseM01, m_PoseM10, m_PoseM11;

        internal void ReadPose()
        {
            Transform t = transform;
            Vector3 position = t.position;
            m_PoseX = position.x;
            m_PoseY = position.y;
            float sx = 1f;
            float sy = 1f;
            Transform walk = t;
            while (walk != null)
            {
                Vector3 local = walk.localScale;
                sx *= local.x;
                sy *= local.y;
                walk = walk.parent;
            }
            m_PoseScaleX = sx;
            m_PoseScaleY = sy;
            Quaternion q = t.rotation;
            if (q.x == 0f && q.y == 0f && q.z == 0f)
            {
                m_PoseM00 = 1f;
                m_PoseM01 = 0f;
                m_PoseM10 = 0f;
                m_PoseM11 = 1f;
                return;
            }
            m_PoseM00 = 1f - 2f * (q.y * q.y + q.z * q.z);
            m_PoseM01 = 2f * (q.x * q.y - q.w * q.z);
            m_PoseM10 = 2f * (q.x * q.y + q.w * q.z);
            m_PoseM11 = 1f - 2f * (q.x * q.x + q.z * q.z);
        }

        internal float PoseScale
        {
            get { return Math.Max(Math.Abs(m_PoseScaleX), Math.Abs(m_PoseScaleY)); }
        }

        /// <summary>Local point to world with the pose from the last ReadPose.</summary>
        internal void PoseToWorld(float lx, float ly, out float wx, out float wy)
        {
            float sx = lx * m_PoseScaleX;
            float sy = ly * m_PoseScaleY;
            wx = m_PoseX + m_PoseM00 * sx + m_PoseM01 * sy;
            wy = m_PoseY + m_PoseM10 * sx + m_PoseM11 * sy;
        }

        internal void LocalToWorld(float lx, float ly, out float wx, out float wy)
        {
            ReadPose();
            PoseToWorld(lx, ly, out wx, out wy);
        }

        /// <summary>World box around a set of local points (plus offset).</summary>
        internal void WorldBoxOfPoints(Vector2[] points, out float minX, out float minY, out float maxX, out float maxY)
        {
            ReadPose();
            if (points == null || points.Length == 0)
            {
                PoseToWorld(m_Offset.x, m_Offset.y, out minX, out minY);
                maxX = minX;
                maxY = minY;
                return;
            }
            minX = float.MaxValue;
            minY = float.MaxValue;
            maxX = float.MinValue;
            maxY = float.MinValue;
            foreach (Vector2 point in points)
            {
                float wx, wy;
                PoseToWorld(point.x + m_Offset.x, point.y + m_Offset.y, out wx, out wy);
                minX = Math.Min(minX, wx);
                minY = Math.Min(minY, wy);
                maxX = Math.Max(maxX, wx);
                maxY = Math.Max(maxY, wy);
            }
        }
    }
}
