// Stand-in for UnityEngine.Physics2D: gravity, the layer matrix, ignored pairs and ray/line casts against each collider's shape (Collider2D.Raycast).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        internal const float RadToDeg = 57.29578f;
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static Vector2 s_Gravity = new Vector2(0f, -9.81f);
        // Bit j of s_IgnoredLayers[i] set: layers i and j do not collide.
        private static readonly int[] s_IgnoredLayers = new int[32];
        private static readonly HashSet<ColliderPair> s_IgnoredPairs = new HashSet<ColliderPair>(new ColliderPairComparer());

        // Unity's defaults; nothing in the project changes them.
        internal static bool QueriesHitTriggers = true;
        internal static bool QueriesStartInColliders = true;

        static Physics2D()
        {
            // EngineLoop.Reset (tests call it first) puts the physics settings back too.
            EngineLoop.AfterReset += Reset;
        }

        public static Vector2 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            CheckLayer(layer1);
            CheckLayer(layer2);
            return (s_IgnoredLayers[layer1] & (1 << layer2)) != 0;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            CheckLayer(layer1);
            CheckLayer(layer2);
            if (ignore)
            {
                s_IgnoredLayers[layer1] |= 1 << layer2;
                s_IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_IgnoredLayers[layer1] &= ~(1 << layer2);
                s_IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null)
            {
                throw new ArgumentNullException(collider1 == null ? "collider1" : "collider2");
            }
            ColliderPair pair = new ColliderPair(collider1, collider2);
            if (ignore)
            {
                s_IgnoredPairs.Add(pair);
            }
            else
            {
                s_IgnoredPairs.Remove(pair);
            }
        }

        /// <summary>The nearest collider that the ray meets within distance, or a hit that converts to false.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = CastAll(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, direction, distance, layerMask).ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CopyHits(CastAll(origin, direction, distance, layerMask), results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = LineAll(start, end, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return LineAll(start, end, layerMask).ToArray();
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return CopyHits(LineAll(start, end, layerMask), results);
        }

        /// <summary>Back to Unity's defaults: gravity, a colliding layer matrix, no ignored pairs, no contacts.</summary>
        internal static void Reset()
        {
            s_Gravity = new Vector2(0f, -9.81f);
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
            s_IgnoredPairs.Clear();
            s_Contacts.Clear();
            s_ContactOrder.Clear();
            QueriesHitTriggers = true;
            QueriesStartInColliders = true;
        }

        private static void CheckLayer(int layer)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException("layer", "Layer numbers must be between 0 and 31.");
            }
        }

        internal static bool LayersCollide(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                return true;
            }
            return (s_IgnoredLayers[layer1] & (1 << layer2)) == 0;
        }

        internal static bool PairIgnored(Collider2D collider1, Collider2D collider2)
        {
            return s_IgnoredPairs.Count > 0 && s_IgnoredPairs.Contains(new ColliderPair(collider1, collider2));
        }

        private static int CopyHits(List<RaycastHit2D> hits, RaycastHit2D[] results)
        {
            if (results == null)
            {
                return 0;
            }
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        private static List<RaycastHit2D> LineAll(Vector2 start, Vector2 end, int layerMask)
        {
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            return CastAll(start, new Vector2(dx, dy), length, layerMask);
        }

        /// <summary>
        /// Every live collider on a layer in the mask whose shape the ray meets within distance,
        /// nearest first (ties keep registry order). A ray starting inside a shape hits it at distance 0.
        /// </summary>
        private static List<RaycastHit2D> CastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (float.IsNaN(distance) || distance < 0f)
            {
                return hits;
            }
            float ox = origin.x;
            float oy = origin.y;
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = 0f;
            float dy = 0f;
            if (length > 1e-9f)
            {
                dx = direction.x / length;
                dy = direction.y / length;
            }
            else
            {
                distance = 0f;
            }
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider == null || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (!QueriesHitTriggers && collider.isTrigger)
                {
                    continue;
                }
                if (!collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                float t, nx, ny;
                if (!collider.Raycast(ox, oy, dx, dy, distance, out t, out nx, out ny))
                {
                    continue;
                }
                Rigidbody2D body = collider.AttachedBody;
                if (body != null && !body.simulated)
                {
                    continue;
                }
                hits.Add(new RaycastHit2D(collider, body, new Vector2(ox + dx * t, oy + dy * t), new Vector2(nx, ny), t));
            }
            return hits.OrderBy(h => h.Distance).ToList();
        }

        /// <summary>Slab test of a ray (unit direction, or zero for a point) against an axis-aligned box.</summary>
        internal static bool RayBox(float ox, float oy, float dx, float dy, float maxDistance,
            float minX, float minY, float maxX, float maxY, out float t, out float nx, out float ny)
        {
            t = 0f;
            nx = -dx;
            ny = -dy;
            // Any origin inside the world box counts, so a point in a corner of a circle's box but
            // outside the circle hits here at distance 0, whereas Unity counts only origins inside
            // the circle itself.
            if (ox >= minX && ox <= maxX && oy >= minY && oy <= maxY)
            {
                return QueriesStartInColliders;
            }
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            bool enteredX;
            bool enteredY;
            if (!Slab(ox, dx, minX, maxX, ref tMin, ref tMax, out enteredX) || !Slab(oy, dy, minY, maxY, ref tMin, ref tMax, out enteredY))
            {
                return false;
            }
            if (tMin > tMax || tMin < 0f || tMin > maxDistance)
            {
                return false;
            }
            t = tMin;
            // The normal here always lies along an axis, even for a circle tested by its box,
            // where Unity gives the normal of the curved surface at the hit.
            nx = enteredX && !enteredY ? (dx > 0f ? -1f : 1f) : 0f;
            ny = enteredY ? (dy > 0f ? -1f : 1f) : 0f;
            return true;
        }

        /// <summary>
        /// One axis of RayBox's slab test: narrows [tMin, tMax] to where the ray lies between min and max
        /// on that axis (false when it never does); entered says that this axis raised tMin.
        /// </summary>
        private static bool Slab(float origin, float direction, float min, float max, ref float tMin, ref float tMax, out bool entered)
        {
            entered = false;
            if (Math.Abs(direction) < 1e-9f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            if (t1 > t2)
            {
                float swap = t1;
                t1 = t2;
                t2 = swap;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                entered = true;
            }
            tMax = Math.Min(tMax, t2);
            return true;
        }

        /// <summary>A point given in a body's local space (rotation only, no scale) to world.</summary>
        internal static void BodyPointToWorld(Rigidbody2D body, float lx, float ly, out float wx, out float wy)
        {
            Transform t = body.transform;
            Vector3 position = t.position;
            if (lx == 0f && ly == 0f)
            {
                wx = position.x;
                wy = position.y;
                return;
            }
            double angle = t.eulerAngles.z * (Math.PI / 180.0);
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            wx = position.x + c * lx - s * ly;
            wy = position.y + s * lx + c * ly;
        }

        internal static void WorldToBodyPoint(Rigidbody2D body, float wx, float wy, out float lx, out float ly)
        {
            Transform t = body.transform;
            Vector3 position = t.position;
            double angle = t.eulerAngles.z * (Math.PI / 180.0);
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            float rx = wx - position.x;
            float ry = wy - position.y;
            lx = c * rx + s * ry;
            ly = -s * rx + c * ry;
        }

        /// <summary>An unordered pair of colliders, compared by reference.</summary>
        private struct ColliderPair
        {
            public readonly Collider2D First;
            public readonly Collider2D Second;

            public ColliderPair(Collider2D first, Collider2D second)
            {
                First = first;
                Second = second;
            }
        }

        private sealed class ColliderPairComparer : IEqualityComparer<ColliderPair>
        {
            public bool Equals(ColliderPair a, ColliderPair b)
            {
                return (ReferenceEquals(a.First, b.First) && ReferenceEquals(a.Second, b.Second))
                    || (ReferenceEquals(a.First, b.Second) && ReferenceEquals(a.Second, b.First));
            }

            public int GetHashCode(ColliderPair pair)
            {
                return RuntimeHelpers.GetHashCode(pair.First) ^ RuntimeHelpers.GetHashCode(pair.Second);
            }
        }
    }
}
