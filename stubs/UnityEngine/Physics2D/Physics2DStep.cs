// Stand-in for UnityEngine.Physics2D's simulation step: integrate bodies, solve joints, push colliders apart (boxes and circles against polygon and edge colliders by their outline, the rest by their boxes), send contact messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        /// <summary>
        /// Both iteration counts are fixed at four here, while Unity reads them from
        /// Physics2D.velocityIterations and Physics2D.positionIterations, which default to 8 and 3.
        /// </summary>
        private const int JointIterations = 4;
        private const int ContactIterations = 4;
        // Colliders closer than this still count as touching (Unity's contact offset).
        private const float ContactSkin = 0.01f;
        // Slack used when judging from last step's boxes which side a collider came from.
        private const float SideTolerance = 0.001f;

        private static readonly Dictionary<ContactKey, ContactRecord> s_Contacts = new Dictionary<ContactKey, ContactRecord>(new ContactKeyComparer());
        private static readonly List<ContactRecord> s_ContactOrder = new List<ContactRecord>();

        /// <summary>
        /// One fixed step: gravity, forces and drag into velocity; joints; velocity into position;
        /// overlapping colliders pushed apart; then Exit, Enter and Stay messages for triggers and
        /// collisions. The core loop calls it after the FixedUpdate messages.
        /// </summary>
        internal static void Step(float dt)
        {
            if (!(dt > 0f))
            {
                return;
            }
            if (s_IgnoredPairs.Count > 0)
            {
                s_IgnoredPairs.RemoveWhere(p => p.First == null || p.Second == null);
            }

            // Bodies taking part this step.
            Dictionary<Rigidbody2D, BodyState> states = new Dictionary<Rigidbody2D, BodyState>(ReferenceEqualityComparer.Instance);
            List<BodyState> bodies = new List<BodyState>();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || !body.simulated || !body.gameObject.activeInHierarchy || states.ContainsKey(body))
                {
                    continue;
                }
                Vector3 position = body.transform.position;
                BodyState state = new BodyState(body, position.x, position.y);
                states.Add(body, state);
                bodies.Add(state);
            }

            foreach (BodyState state in bodies)
            {
                state.Body.IntegrateVelocity(dt, s_Gravity);
            }

            // Every joint handled here is solved only as a distance between its two anchors,
            // pushing along the line between them. Unity's hinge, slider and wheel joints also
            // constrain angles or keep a body on an axis.
            List<JointWork> joints = PrepareJoints(states, dt);
            SolveJointVelocities(joints, dt);

            foreach (BodyState state in bodies)
            {
                state.Body.ApplyConstraints();
                state.Body.IntegratePosition(dt);
            }
            CorrectJointPositions(joints);

            List<Entry> entries = BuildEntries(states);
            // Pairs are found only from where the boxes end up after this step's move, with no
            // sweep. A collider that crosses another within one step is never paired with it.
            // Unity's Continuous collision detection mode sweeps the motion instead.
            List<PairState> pairs = FindPairs(entries);
            // Overlaps are measured and pushed apart on world axis-aligned boxes, except for a box
            // or circle against a polygon or edge outline. Rotation never enters the test. Unity
            // tests the colliders' real, rotated shapes.
            ResolvePairs(pairs);
            foreach (BodyState state in bodies)
            {
                state.WritePush();
            }

            List<ContactRecord> current = BuildContacts(pairs);
            Dispatch(current);
        }

        // ---------------------------------------------------------------- joints

        private sealed class JointWork
        {
            public Joint2D Joint;
            public Rigidbody2D Own;
            public Rigidbody2D Other;
            public float InvA;
            public float InvB;
            public float Nx;
            public float Ny;
            public float Gamma;
            public float Bias;
            public float Mass;
            public bool Rigid;
        }

        private static bool BodyUsable(Rigidbody2D body, Dictionary<Rigidbody2D, BodyState> states)
        {
            return body != null && states.ContainsKey(body);
        }

        private static List<JointWork> PrepareJoints(Dictionary<Rigidbody2D, BodyState> states, float dt)
        {
            List<JointWork> work = new List<JointWork>();
            foreach (Joint2D joint in Object.FindObjectsOfType<Joint2D>())
            {
                if (joint == null || joint.Broken || !joint.enabled || !joint.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Rigidbody2D own = joint.OwnBody;
                if (!BodyUsable(own, states))
                {
                    continue;
                }
                Rigidbody2D other = joint.connectedBody;
                if (other != null && !BodyUsable(other, states))
                {
                    continue;
                }
                if (ReferenceEquals(own, other))
                {
                    continue;
                }
                float invA = own.InverseMass;
                float invB = other != null ? other.InverseMass : 0f;
                if (invA + invB <= 0f)
                {
                    continue;
                }
                float ax, ay, bx, by;
                if (!joint.GetAnchors(out ax, out ay, out bx, out by))
                {
                    continue;
                }
                float dx = bx - ax;
                float dy = by - ay;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                JointWork w = new JointWork();
                w.Joint = joint;
                w.Own = own;
                w.Other = other;
                w.InvA = invA;
                w.InvB = invB;
                if (length > 1e-6f)
                {
                    w.Nx = dx / length;
                    w.Ny = dy / length;
                }
                else
                {
                    w.Nx = 0f;
                    w.Ny = 1f;
                }
                float error = length - joint.TargetDistance;
                float effectiveMass = 1f / (invA + invB);
                w.Rigid = joint.IsRigid;
                if (w.Rigid)
                {
                    w.Mass = effectiveMass;
                }
                else
                {
                    // Implicit spring: stable for any frequency or damping.
                    float omega = 2f * (float)Math.PI * joint.Frequency;
                    float k = effectiveMass * omega * omega;
                    float c = 2f * effectiveMass * joint.DampingRatio * omega;
                    float denominator = dt * (c + dt * k);
                    w.Gamma = denominator > 0f ? 1f / denominator : 0f;
                    w.Bias = error * dt * k * w.Gamma;
                    w.Mass = 1f / (invA + invB + w.Gamma);
                }
                joint.AccumulatedImpulse = 0f;
                work.Add(w);
            }
            return work;
        }

        private static void SolveJointVelocities(List<JointWork> joints, float dt)
        {
            if (joints.Count == 0)
            {
                return;
            }
            for (int iteration = 0; iteration < JointIterations; iteration++)
            {
                foreach (JointWork w in joints)
                {
                    Vector2 va = w.Own.velocity;
                    Vector2 vb = w.Other != null ? w.Other.velocity : new Vector2(0f, 0f);
                    float cdot = (vb.x - va.x) * w.Nx + (vb.y - va.y) * w.Ny;
                    float impulse = w.Rigid
                        ? -w.Mass * cdot
                        : -w.Mass * (cdot + w.Bias + w.Gamma * w.Joint.AccumulatedImpulse);
                    w.Joint.AccumulatedImpulse += impulse;
                    if (w.InvA > 0f)
                    {
                        w.Own.velocity = new Vector2(va.x - w.Nx * impulse * w.InvA, va.y - w.Ny * impulse * w.InvA);
                    }
                    if (w.Other != null && w.InvB > 0f)
                    {
                        w.Other.velocity = new Vector2(vb.x + w.Nx * impulse * w.InvB, vb.y + w.Ny * impulse * w.InvB);
                    }
                }
            }
            foreach (JointWork w in joints)
            {
                float force = Math.Abs(w.Joint.AccumulatedImpulse) / dt;
                if (force > w.Joint.breakForce)
                {
                    w.Joint.Broken = true;
                    Object.Destroy(w.Joint);
                }
            }
        }

        /// <summary>Rigid joints: move both bodies so the anchors are at the joint's distance.</summary>
        private static void CorrectJointPositions(List<JointWork> joints)
        {
            for (int iteration = 0; iteration < JointIterations; iteration++)
            {
                foreach (JointWork w in joints)
                {
                    if (!w.Rigid || w.Joint.Broken)
                    {
                        continue;
                    }
                    float ax, ay, bx, by;
                    if (!w.Joint.GetAnchors(out ax, out ay, out bx, out by))
                    {
                        continue;
                    }
                    float dx = bx - ax;
                    float dy = by - ay;
                    float length = (float)Math.Sqrt(dx * dx + dy * dy);
                    if (length < 1e-6f)
                    {
                        continue;
                    }
                    float error = length - w.Joint.TargetDistance;
                    if (Math.Abs(error) < 1e-5f)
                    {
                        continue;
                    }
                    float nx = dx / length;
                    float ny = dy / length;
                    float sum = w.InvA + w.InvB;
                    MoveBody(w.Own, nx * error * w.InvA / sum, ny * error * w.InvA / sum);
                    if (w.Other != null)
                    {
                        MoveBody(w.Other, -nx * error * w.InvB / sum, -ny * error * w.InvB / sum);
                    }
                }
            }
        }

        private static void MoveBody(Rigidbody2D body, float dx, float dy)
        {
            if (!body.IsDynamic)
            {
                return;
            }
            if (body.FreezeX)
            {
                dx = 0f;
            }
            if (body.FreezeY)
            {
                dy = 0f;
            }
            if (dx == 0f && dy == 0f)
            {
                return;
            }
            Transform t = body.transform;
            Vector3 position = t.position;
            t.position = new Vector3(position.x + dx, position.y + dy, position.z);
        }

        // ---------------------------------------------------------------- contacts

        private sealed class BodyState
        {
            public readonly Rigidbody2D Body;
            public readonly float PrevX;
            public readonly float PrevY;
            public float MovedX;
            public float MovedY;
            public float PushX;
            public float PushY;
            public Vector2 VelocityBefore;
            public readonly List<Entry> Entries = new List<Entry>();

            public BodyState(Rigidbody2D body, float x, float y)
            {
                Body = body;
                PrevX = x;
                PrevY = y;
            }

            public void Shift(float dx, float dy)
            {
                PushX += dx;
                PushY += dy;
                foreach (Entry entry in Entries)
                {
                    entry.MinX += dx;
                    entry.MaxX += dx;
                    entry.MinY += dy;
                    entry.MaxY += dy;
                    for (int i = 0; entry.Outline != null && i < entry.Outline.Length; i++)
                    {
                        entry.Outline[i] = new Vector2(entry.Outline[i].x + dx, entry.Outline[i].y + dy);
                    }
                }
            }

            public void WritePush()
            {
                if (PushX == 0f && PushY == 0f)
                {
                    return;
                }
                Transform t = Body.transform;
                Vector3 position = t.position;
                t.position = new Vector3(position.x + PushX, position.y + PushY, position.z);
            }
        }

        private sealed class Entry
        {
            public Collider2D Collider;
            public BodyState Body;
            public GameObject GameObject;
            public int Layer;
            public bool Trigger;
            public float Friction;
            public float MinX;
            public float MinY;
            public float MaxX;
            public float MaxY;
            // The box before this step's move.
            public float PrevMinX;
            public float PrevMinY;
            public float PrevMaxX;
            public float PrevMaxY;
            public int Order;
            // A polygon's (closed) or edge's world outline, else null; a circle fills its box.
            public Vector2[] Outline;
            public bool Closed;
            public bool Circle;

            public bool Dynamic
            {
                get { return Body != null && Body.Body.IsDynamic; }
            }
        }

        private sealed class PairState
        {
            public Entry A;
            public Entry B;
            public bool Trigger;
            public bool Decided;
            public int Axis;    // 0: x, 1: y
            public float Sign;  // direction A is pushed along the axis
            public bool VelocityDone;
            // A box or circle against an outline: the way A leaves B, and the middle of the overlap.
            public bool Outline;
            public Vector2 Normal;
            public Vector2 Point;
        }

        private static List<Entry> BuildEntries(Dictionary<Rigidbody2D, BodyState> states)
        {
            List<Entry> entries = new List<Entry>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Rigidbody2D body = collider.AttachedBody;
                BodyState state = null;
                if (body != null && !states.TryGetValue(body, out state))
                {
                    // On an unsimulated body: no part in physics.
                    continue;
                }
                Entry entry = new Entry();
                entry.Collider = collider;
                entry.Body = state;
                entry.GameObject = collider.gameObject;
                entry.Layer = entry.GameObject.layer;
                entry.Trigger = collider.isTrigger;
                entry.Friction = collider.Friction;
                collider.WorldBox(out entry.MinX, out entry.MinY, out entry.MaxX, out entry.MaxY);
                PolygonCollider2D polygon = collider as PolygonCollider2D;
                EdgeCollider2D edge = collider as EdgeCollider2D;
                if (polygon != null || edge != null)
                {
                    entry.Outline = collider.WorldPoints(polygon != null ? polygon.points : edge.points);
                    entry.Closed = polygon != null;
                }
                entry.Circle = collider is CircleCollider2D;
                entry.Order = entries.Count;
                if (state != null)
                {
                    state.Entries.Add(entry);
                }
                entries.Add(entry);
            }
            foreach (BodyState state in states.Values)
            {
                Vector3 position = state.Body.transform.position;
                state.MovedX = position.x - state.PrevX;
                state.MovedY = position.y - state.PrevY;
                state.VelocityBefore = state.Body.velocity;
            }
            foreach (Entry entry in entries)
            {
                float movedX = entry.Body != null ? entry.Body.MovedX : 0f;
                float movedY = entry.Body != null ? entry.Body.MovedY : 0f;
                entry.PrevMinX = entry.MinX - movedX;
                entry.PrevMaxX = entry.MaxX - movedX;
                entry.PrevMinY = entry.MinY - movedY;
                entry.PrevMaxY = entry.MaxY - movedY;
            }
            return entries;
        }

        /// <summary>Sweep along x over boxes grown by the contact skin; keeps pairs that may interact.</summary>
        private static List<PairState> FindPairs(List<Entry> entries)
        {
            List<Entry> sorted = new List<Entry>(entries);
            sorted.Sort((a, b) =>
            {
                int byX = a.MinX.CompareTo(b.MinX);
                return byX != 0 ? byX : a.Order.CompareTo(b.Order);
            });
            List<PairState> pairs = new List<PairState>();
            for (int i = 0; i < sorted.Count; i++)
            {
                Entry a = sorted[i];
                for (int j = i + 1; j < sorted.Count; j++)
                {
                    Entry b = sorted[j];
                    if (b.MinX > a.MaxX + ContactSkin)
                    {
                        break;
                    }
                    if (b.MinY > a.MaxY + ContactSkin || a.MinY > b.MaxY + ContactSkin)
                    {
                        continue;
                    }
                    if (a.Body == null && b.Body == null)
                    {
                        continue;
                    }
                    if (a.Body != null && ReferenceEquals(a.Body, b.Body))
                    {
                        continue;
                    }
                    bool trigger = a.Trigger || b.Trigger;
                    if (!trigger && !a.Dynamic && !b.Dynamic)
                    {
                        continue;
                    }
                    if (!LayersCollide(a.Layer, b.Layer) || PairIgnored(a.Collider, b.Collider))
                    {
                        continue;
                    }
                    PairState pair = new PairState();
                    // Keep registry order inside the pair so messages go out in a stable order.
                    if (a.Order <= b.Order)
                    {
                        pair.A = a;
                        pair.B = b;
                    }
                    else
                    {
                        pair.A = b;
                        pair.B = a;
                    }
                    pair.Trigger = trigger;
                    pair.Outline = !trigger && (a.Outline == null) != (b.Outline == null);
                    pairs.Add(pair);
                }
            }
            pairs.Sort((p, q) =>
            {
                int byA = p.A.Order.CompareTo(q.A.Order);
                return byA != 0 ? byA : p.B.Order.CompareTo(q.B.Order);
            });
            return pairs;
        }

        /// <summary>
        /// Picks the axis and side along which A leaves B: the axis on which the two were apart
        /// before this step's move, else the axis of least overlap.
        /// </summary>
        private static void Decide(PairState pair)
        {
            Entry a = pair.A;
            Entry b = pair.B;
            bool aLeft = a.PrevMaxX <= b.PrevMinX + SideTolerance;
            bool aRight = a.PrevMinX >= b.PrevMaxX - SideTolerance;
            bool aBelow = a.PrevMaxY <= b.PrevMinY + SideTolerance;
            bool aAbove = a.PrevMinY >= b.PrevMaxY - SideTolerance;
            bool apartX = aLeft || aRight;
            bool apartY = aBelow || aAbove;
            pair.Decided = true;
            if (apartY && !apartX)
            {
                pair.Axis = 1;
                pair.Sign = aAbove ? 1f : -1f;
                return;
            }
            if (apartX && !apartY)
            {
                pair.Axis = 0;
                pair.Sign = aRight ? 1f : -1f;
                return;
            }
            float up = b.MaxY - a.MinY;
            float down = a.MaxY - b.MinY;
            float right = b.MaxX - a.MinX;
            float left = a.MaxX - b.MinX;
            pair.Axis = 1;
            pair.Sign = 1f;
            float best = up;
            if (down < best)
            {
                best = down;
                pair.Sign = -1f;
            }
            if (right < best)
            {
                best = right;
                pair.Axis = 0;
                pair.Sign = 1f;
            }
            if (left < best)
            {
                pair.Axis = 0;
                pair.Sign = -1f;
            }
        }

        private static float Depth(PairState pair)
        {
            Entry a = pair.A;
            Entry b = pair.B;
            if (pair.Axis == 1)
            {
                return pair.Sign > 0f ? b.MaxY - a.MinY : a.MaxY - b.MinY;
            }
            return pair.Sign > 0f ? b.MaxX - a.MinX : a.MaxX - b.MinX;
        }

        private static float Overlap(float aMin, float aMax, float bMin, float bMax)
        {
            return Math.Min(aMax - bMin, bMax - aMin);
        }

        private static void ResolvePairs(List<PairState> pairs)
        {
            for (int iteration = 0; iteration < ContactIterations; iteration++)
            {
                bool moved = false;
                foreach (PairState pair in pairs)
                {
                    if (pair.Trigger)
                    {
                        continue;
                    }
                    Entry a = pair.A;
                    Entry b = pair.B;
                    if (Overlap(a.MinX, a.MaxX, b.MinX, b.MaxX) <= 0f || Overlap(a.MinY, a.MaxY, b.MinY, b.MaxY) <= 0f)
                    {
                        continue;
                    }
                    float depth;
                    if (pair.Outline)
                    {
                        // Out along the axis nearer the outline's normal, as far as the depth needs,
                        // so that a body resting on a slope is not slid down it by the push.
                        depth = OutlineDepth(pair);
                        pair.Axis = Math.Abs(pair.Normal.y) >= Math.Abs(pair.Normal.x) ? 1 : 0;
                        pair.Sign = Math.Sign(pair.Axis == 1 ? pair.Normal.y : pair.Normal.x);
                        depth /= Math.Abs(pair.Axis == 1 ? pair.Normal.y : pair.Normal.x);
                    }
                    else
                    {
                        if (!pair.Decided)
                        {
                            Decide(pair);
                        }
                        depth = Depth(pair);
                    }
                    if (depth <= 0f)
                    {
                        continue;
                    }
                    float invA = AxisInverseMass(a, pair.Axis);
                    float invB = AxisInverseMass(b, pair.Axis);
                    float sum = invA + invB;
                    if (sum > 0f)
                    {
                        float moveA = depth * invA / sum * pair.Sign;
                        float moveB = -depth * invB / sum * pair.Sign;
                        if (moveA != 0f)
                        {
                            a.Body.Shift(pair.Axis == 0 ? moveA : 0f, pair.Axis == 1 ? moveA : 0f);
                        }
                        if (moveB != 0f)
                        {
                            b.Body.Shift(pair.Axis == 0 ? moveB : 0f, pair.Axis == 1 ? moveB : 0f);
                        }
                        moved = true;
                    }
                    if (!pair.VelocityDone)
                    {
                        pair.VelocityDone = true;
                        ResolveVelocity(pair);
                    }
                }
                if (!moved)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A box or circle against a polygon's or edge's world outline: the depth of the deepest
        /// segment (below zero: the gap), with the pair's normal (the way A leaves B) and the middle
        /// of the overlap. A circle goes by the outline's nearest point (back out of a polygon its
        /// centre lies in); a box by the axis of least overlap among x, y and the segment's normal.
        /// </summary>
        private static float OutlineDepth(PairState pair)
        {
            bool outlineA = pair.A.Outline != null;
            Entry shape = outlineA ? pair.B : pair.A;
            Entry other = outlineA ? pair.A : pair.B;
            Vector2[] outline = other.Outline;
            float cx = (shape.MinX + shape.MaxX) * 0.5f;
            float cy = (shape.MinY + shape.MaxY) * 0.5f;
            float hx = (shape.MaxX - shape.MinX) * 0.5f;
            float hy = (shape.MaxY - shape.MinY) * 0.5f;
            float best = float.NegativeInfinity;
            float nx = 0f;
            float ny = 1f;
            int segments = other.Closed ? outline.Length : outline.Length - 1;
            for (int i = 0; i < segments; i++)
            {
                Vector2 a = outline[i];
                Vector2 b = outline[(i + 1) % outline.Length];
                float ex = b.x - a.x;
                float ey = b.y - a.y;
                float length = (float)Math.Sqrt(ex * ex + ey * ey);
                if (length < 1e-6f)
                {
                    continue;
                }
                float depth, sx, sy;
                if (shape.Circle)
                {
                    float along = Math.Max(0f, Math.Min(1f, ((cx - a.x) * ex + (cy - a.y) * ey) / (length * length)));
                    sx = cx - a.x - ex * along;
                    sy = cy - a.y - ey * along;
                    float distance = (float)Math.Sqrt(sx * sx + sy * sy);
                    if (distance < 1e-6f)
                    {
                        sx = -ey;
                        sy = ex;
                        distance = length;
                    }
                    depth = hx - distance;
                    sx /= distance;
                    sy /= distance;
                }
                else
                {
                    float mx = -ey / length;
                    float my = ex / length;
                    float gap = (cx - a.x) * mx + (cy - a.y) * my;
                    depth = hx * Math.Abs(mx) + hy * Math.Abs(my) - Math.Abs(gap);
                    sx = gap < 0f ? -mx : mx;
                    sy = gap < 0f ? -my : my;
                    float right = Math.Max(a.x, b.x) - shape.MinX;
                    float left = shape.MaxX - Math.Min(a.x, b.x);
                    float up = Math.Max(a.y, b.y) - shape.MinY;
                    float down = shape.MaxY - Math.Min(a.y, b.y);
                    if (Math.Min(right, left) < depth)
                    {
                        depth = Math.Min(right, left);
                        sx = right < left ? 1f : -1f;
                        sy = 0f;
                    }
                    if (Math.Min(up, down) < depth)
                    {
                        depth = Math.Min(up, down);
                        sx = 0f;
                        sy = up < down ? 1f : -1f;
                    }
                }
                if (depth > best)
                {
                    best = depth;
                    nx = sx;
                    ny = sy;
                }
            }
            if (shape.Circle && other.Closed && Collider2D.InsideOutline(outline, cx, cy))
            {
                best = 2f * hx - best;
                nx = -nx;
                ny = -ny;
            }
            float px = cx - (shape.Circle ? nx : Math.Sign(nx)) * hx + nx * best * 0.5f;
            float py = cy - (shape.Circle ? ny : Math.Sign(ny)) * hy + ny * best * 0.5f;
            pair.Point = new Vector2(px, py);
            pair.Normal = outlineA ? new Vector2(-nx, -ny) : new Vector2(nx, ny);
            return best;
        }

        private static float AxisInverseMass(Entry entry, int axis)
        {
            if (!entry.Dynamic)
            {
                return 0f;
            }
            Rigidbody2D body = entry.Body.Body;
            if ((axis == 0 && body.FreezeX) || (axis == 1 && body.FreezeY))
            {
                return 0f;
            }
            return body.InverseMass;
        }

        /// <summary>
        /// Removes the approach speed along the normal (momentum kept between two dynamic bodies)
        /// and damps the sliding speed by Coulomb friction (mixed as sqrt of both frictions).
        /// </summary>
        private static void ResolveVelocity(PairState pair)
        {
            // The approach speed along the normal is always removed in full, so nothing bounces,
            // and the impulse changes only linear velocity. Unity takes bounciness from the
            // PhysicsMaterial2D and applies the impulse at the contact point, which can also turn
            // the bodies.
            Rigidbody2D bodyA = pair.A.Body != null ? pair.A.Body.Body : null;
            Rigidbody2D bodyB = pair.B.Body != null ? pair.B.Body.Body : null;
            float invA = bodyA != null ? bodyA.InverseMass : 0f;
            float invB = bodyB != null ? bodyB.InverseMass : 0f;
            float sum = invA + invB;
            if (sum <= 0f)
            {
                return;
            }
            Vector2 va = bodyA != null ? bodyA.velocity : new Vector2(0f, 0f);
            Vector2 vb = bodyB != null ? bodyB.velocity : new Vector2(0f, 0f);
            float nx = pair.Outline ? pair.Normal.x : pair.Axis == 0 ? pair.Sign : 0f;
            float ny = pair.Outline ? pair.Normal.y : pair.Axis == 1 ? pair.Sign : 0f;
            float tx = -ny;
            float ty = nx;
            float rx = va.x - vb.x;
            float ry = va.y - vb.y;
            float normalSpeed = rx * nx + ry * ny;
            if (normalSpeed >= 0f)
            {
                return;
            }
            float j = -normalSpeed / sum;
            float tangentSpeed = rx * tx + ry * ty;
            float friction = (float)Math.Sqrt(Math.Max(0f, pair.A.Friction) * Math.Max(0f, pair.B.Friction));
            float jt = -tangentSpeed / sum;
            float limit = friction * j;
            if (jt > limit)
            {
                jt = limit;
            }
            else if (jt < -limit)
            {
                jt = -limit;
            }
            float px = nx * j + tx * jt;
            float py = ny * j + ty * jt;
            if (bodyA != null && invA > 0f)
            {
                bodyA.velocity = new Vector2(va.x + px * invA, va.y + py * invA);
                bodyA.ApplyConstraints();
            }
            if (bodyB != null && invB > 0f)
            {
                bodyB.velocity = new Vector2(vb.x - px * invB, vb.y - py * invB);
                bodyB.ApplyConstraints();
            }
        }

        // ---------------------------------------------------------------- messages

        private struct ContactKey
        {
            public readonly Collider2D First;
            public readonly Collider2D Second;
            public readonly bool Trigger;

            public ContactKey(Collider2D first, Collider2D second, bool trigger)
            {
                First = first;
                Second = second;
                Trigger = trigger;
            }
        }

        private sealed class ContactKeyComparer : IEqualityComparer<ContactKey>
        {
            public bool Equals(ContactKey a, ContactKey b)
            {
                return a.Trigger == b.Trigger
                    && ((ReferenceEquals(a.First, b.First) && ReferenceEquals(a.Second, b.Second))
                        || (ReferenceEquals(a.First, b.Second) && ReferenceEquals(a.Second, b.First)));
            }

            public int GetHashCode(ContactKey key)
            {
                return RuntimeHelpers.GetHashCode(key.First) ^ RuntimeHelpers.GetHashCode(key.Second) ^ (key.Trigger ? 1 : 0);
            }
        }

        private sealed class ContactRecord
        {
            public ContactKey Key;
            public Collider2D A;
            public Collider2D B;
            public Rigidbody2D BodyA;
            public Rigidbody2D BodyB;
            public GameObject ObjectA;
            public GameObject ObjectB;
            public bool Trigger;
            public Vector2 Point;
            public Vector2 NormalForA;
            public Vector2 VelocityA;
            public Vector2 VelocityB;
        }

        private static List<ContactRecord> BuildContacts(List<PairState> pairs)
        {
            List<ContactRecord> contacts = new List<ContactRecord>();
            foreach (PairState pair in pairs)
            {
                Entry a = pair.A;
                Entry b = pair.B;
                float overlapX = Overlap(a.MinX, a.MaxX, b.MinX, b.MaxX);
                float overlapY = Overlap(a.MinY, a.MaxY, b.MinY, b.MaxY);
                if (pair.Trigger)
                {
                    if (overlapX <= 0f || overlapY <= 0f)
                    {
                        continue;
                    }
                }
                else if (overlapX <= -ContactSkin || overlapY <= -ContactSkin || (pair.Outline && OutlineDepth(pair) <= -ContactSkin))
                {
                    continue;
                }
                ContactRecord record = new ContactRecord();
                record.Key = new ContactKey(a.Collider, b.Collider, pair.Trigger);
                record.A = a.Collider;
                record.B = b.Collider;
                record.BodyA = a.Body != null ? a.Body.Body : null;
                record.BodyB = b.Body != null ? b.Body.Body : null;
                record.ObjectA = a.GameObject;
                record.ObjectB = b.GameObject;
                record.Trigger = pair.Trigger;
                if (!pair.Trigger)
                {
                    if (!pair.Decided)
                    {
                        Decide(pair);
                    }
                    float lowX = Math.Max(a.MinX, b.MinX);
                    float highX = Math.Min(a.MaxX, b.MaxX);
                    float lowY = Math.Max(a.MinY, b.MinY);
                    float highY = Math.Min(a.MaxY, b.MaxY);
                    if (pair.Outline)
                    {
                        record.Point = pair.Point;
                        record.NormalForA = pair.Normal;
                    }
                    else if (pair.Axis == 1)
                    {
                        float y = pair.Sign > 0f ? (a.MinY + b.MaxY) * 0.5f : (a.MaxY + b.MinY) * 0.5f;
                        record.Point = new Vector2((lowX + highX) * 0.5f, y);
                        record.NormalForA = new Vector2(0f, pair.Sign);
                    }
                    else
                    {
                        float x = pair.Sign > 0f ? (a.MinX + b.MaxX) * 0.5f : (a.MaxX + b.MinX) * 0.5f;
                        record.Point = new Vector2(x, (lowY + highY) * 0.5f);
                        record.NormalForA = new Vector2(pair.Sign, 0f);
                    }
                    record.VelocityA = a.Body != null ? a.Body.VelocityBefore : new Vector2(0f, 0f);
                    record.VelocityB = b.Body != null ? b.Body.VelocityBefore : new Vector2(0f, 0f);
                }
                contacts.Add(record);
            }
            return contacts;
        }

        /// <summary>Exits first (pairs no longer in contact), then Enter or Stay for each contact.</summary>
        private static void Dispatch(List<ContactRecord> current)
        {
            Dictionary<ContactKey, ContactRecord> now = new Dictionary<ContactKey, ContactRecord>(new ContactKeyComparer());
            List<ContactRecord> kept = new List<ContactRecord>();
            foreach (ContactRecord record in current)
            {
                if (!now.ContainsKey(record.Key))
                {
                    now.Add(record.Key, record);
                    kept.Add(record);
                }
            }
            List<ContactRecord> exits = new List<ContactRecord>();
            foreach (ContactRecord old in s_ContactOrder)
            {
                if (!now.ContainsKey(old.Key))
                {
                    exits.Add(old);
                }
            }
            List<bool> entered = new List<bool>();
            foreach (ContactRecord record in kept)
            {
                entered.Add(!s_Contacts.ContainsKey(record.Key));
            }

            s_Contacts.Clear();
            s_ContactOrder.Clear();
            foreach (ContactRecord record in kept)
            {
                s_Contacts.Add(record.Key, record);
                s_ContactOrder.Add(record);
            }

            foreach (ContactRecord record in exits)
            {
                Send(record, record.Trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
            for (int i = 0; i < kept.Count; i++)
            {
                ContactRecord record = kept[i];
                if (record.Trigger)
                {
                    Send(record, entered[i] ? "OnTriggerEnter2D" : "OnTriggerStay2D");
                }
                else
                {
                    Send(record, entered[i] ? "OnCollisionEnter2D" : "OnCollisionStay2D");
                }
            }
        }

        /// <summary>
        /// Sends the message to both sides: each collider's object and, when the body sits on
        /// another object, the body's object too. A side whose partner was destroyed gets nothing.
        /// </summary>
        private static void Send(ContactRecord record, string message)
        {
            if (record.A == null || record.B == null)
            {
                return;
            }
            SendTo(record, true, message);
            if (record.A == null || record.B == null)
            {
                return;
            }
            SendTo(record, false, message);
        }

        private static void SendTo(ContactRecord record, bool toA, string message)
        {
            GameObject own = toA ? record.ObjectA : record.ObjectB;
            Rigidbody2D ownBody = toA ? record.BodyA : record.BodyB;
            Collider2D ownCollider = toA ? record.A : record.B;
            Collider2D otherCollider = toA ? record.B : record.A;
            Rigidbody2D otherBody = toA ? record.BodyB : record.BodyA;
            object argument;
            if (record.Trigger)
            {
                argument = otherCollider;
            }
            else
            {
                Vector2 normal = toA ? record.NormalForA : new Vector2(-record.NormalForA.x, -record.NormalForA.y);
                Vector2 ownVelocity = toA ? record.VelocityA : record.VelocityB;
                Vector2 otherVelocity = toA ? record.VelocityB : record.VelocityA;
                // Each collision message carries a single contact point. Unity can report several;
                // a box lying flat on another box usually gives two.
                ContactPoint2D[] points = new ContactPoint2D[] { new ContactPoint2D(record.Point, normal) };
                argument = new Collision2D(otherCollider, ownCollider, otherBody, ownBody, points,
                    new Vector2(otherVelocity.x - ownVelocity.x, otherVelocity.y - ownVelocity.y));
            }
            if (own != null && own.activeInHierarchy)
            {
                own.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
            if (ownBody != null)
            {
                GameObject bodyObject = ownBody.gameObject;
                if (bodyObject != null && !ReferenceEquals(bodyObject, own) && bodyObject.activeInHierarchy)
                {
                    bodyObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
