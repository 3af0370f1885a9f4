// Stand-in for UnityEngine.Rigidbody2D: a plain body that Physics2D.Step integrates each fixed step.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a body's velocity, mass, constraints and gathered forces for the physics step. Public
    /// calls either change velocity at once (impulses, setters) or store forces and a MovePosition
    /// target. IntegrateVelocity folds gravity, forces and drag into velocity and clears the stored
    /// forces. IntegratePosition moves and turns the transform by that velocity, or places it at
    /// the stored target.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        internal const int FreezePositionXFlag = 1;
        internal const int FreezePositionYFlag = 2;
        internal const int FreezeRotationFlag = 4;

        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_Mass = 1f;
        private float m_GravityScale = 1f;
        private bool m_IsKinematic;
        private bool m_Simulated = true;
        private RigidbodyConstraints2D m_Constraints;
        private CollisionDetectionMode2D m_CollisionDetectionMode;

        // Set by the stand-in itself (Jelly Sprites); Unity's defaults.
        internal float Drag;
        /// <summary>
        /// Unlike Unity, linear and angular drag are internal fields here, not public properties.
        /// </summary>
        internal float AngularDrag = 0.05f;

        // Forces gathered until the next step.
        private float m_ForceX;
        private float m_ForceY;
        private float m_Torque;

        private bool m_HasMoveTarget;
        private float m_MoveTargetX;
        private float m_MoveTargetY;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>Degrees per second, counter-clockwise.</summary>
        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value > 0.0001f ? value : 0.0001f; }
        }

        public float gravityScale
        {
            get { return m_GravityScale; }
            set { m_GravityScale = value; }
        }

        /// <summary>A kinematic body ignores gravity and forces but still moves by its velocity.</summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        /// <summary>When false the body and its colliders take no part in physics or queries.</summary>
        public bool simulated
        {
            get { return m_Simulated; }
            set { m_Simulated = value; }
        }

        public RigidbodyConstraints2D constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        public bool freezeRotation
        {
            get { return ((int)m_Constraints & FreezeRotationFlag) != 0; }
            set
            {
                if (value)
                {
                    m_Constraints = (RigidbodyConstraints2D)((int)m_Constraints | FreezeRotationFlag);
                }
                else
                {
                    m_Constraints = (RigidbodyConstraints2D)((int)m_Constraints & ~FreezeRotationFlag);
                }
            }
        }

        public CollisionDetectionMode2D collisionDetectionMode
        {
            get { return m_CollisionDetectionMode; }
            set { m_CollisionDetectionMode = value; }
        }

        /// <summary>
        /// Force is spread over the next step (velocity += force / mass * dt); Impulse changes the
        /// velocity at once (velocity += impulse / mass). Ignored by kinematic or unsimulated bodies.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!IsDynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity = new Vector2(m_Velocity.x + force.x / m_Mass, m_Velocity.y + force.y / m_Mass);
            }
            else
            {
                m_ForceX += force.x;
                m_ForceY += force.y;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!IsDynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_AngularVelocity += torque / Inertia * Physics2D.RadToDeg;
            }
            else
            {
                m_Torque += torque;
            }
        }

        /// <summary>The body is placed at the position during the next step; its velocity is kept.</summary>
        public void MovePosition(Vector2 position)
        {
            m_HasMoveTarget = true;
            m_MoveTargetX = position.x;
            m_MoveTargetY = position.y;
        }

        internal bool IsDynamic
        {
            get { return m_Simulated && !m_IsKinematic; }
        }

        internal float InverseMass
        {
            get { return IsDynamic ? 1f / m_Mass : 0f; }
        }

        internal bool FreezeX
        {
            get { return ((int)m_Constraints & FreezePositionXFlag) != 0; }
        }

        internal bool FreezeY
        {
            get { return ((int)m_Constraints & FreezePositionYFlag) != 0; }
        }

        /// <summary>Rotational inertia of a box as large as the body's own colliders (a unit box without any).</summary>
        internal float Inertia
        {
            get
            {
                // Unlike Unity, whose public inertia comes from the shapes of the attached
                // colliders, this is an internal box estimate: a 2 by 1 box of mass 1 gives 1 * (4
                // + 1) / 12 ≈ 0.417.
                float width = 1f;
                float height = 1f;
                Collider2D[] own = gameObject.GetComponents<Collider2D>();
                bool any = false;
                float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
                foreach (Collider2D collider in own)
                {
                    float aMinX, aMinY, aMaxX, aMaxY;
                    collider.WorldBox(out aMinX, out aMinY, out aMaxX, out aMaxY);
                    if (!any)
                    {
                        minX = aMinX; minY = aMinY; maxX = aMaxX; maxY = aMaxY;
                        any = true;
                    }
                    else
                    {
                        minX = Math.Min(minX, aMinX); minY = Math.Min(minY, aMinY);
                        maxX = Math.Max(maxX, aMaxX); maxY = Math.Max(maxY, aMaxY);
                    }
                }
                if (any && maxX - minX + maxY - minY > 0.0001f)
                {
                    width = maxX - minX;
                    height = maxY - minY;
                }
                return Math.Max(0.0001f, m_Mass * (width * width + height * height) / 12f);
            }
        }

        /// <summary>Gravity, forces, drag and constraints into velocity; clears the gathered forces.</summary>
        internal void IntegrateVelocity(float dt, Vector2 gravity)
        {
            if (IsDynamic)
            {
                float vx = m_Velocity.x + (gravity.x * m_GravityScale + m_ForceX / m_Mass) * dt;
                float vy = m_Velocity.y + (gravity.y * m_GravityScale + m_ForceY / m_Mass) * dt;
                float linearDamping = 1f / (1f + dt * Math.Max(0f, Drag));
                m_Velocity = new Vector2(vx * linearDamping, vy * linearDamping);
                if (m_Torque != 0f)
                {
                    m_AngularVelocity += m_Torque / Inertia * Physics2D.RadToDeg * dt;
                }
                m_AngularVelocity *= 1f / (1f + dt * Math.Max(0f, AngularDrag));
            }
            m_ForceX = 0f;
            m_ForceY = 0f;
            m_Torque = 0f;
            ApplyConstraints();
        }

        internal void ApplyConstraints()
        {
            if (FreezeX || FreezeY)
            {
                m_Velocity = new Vector2(FreezeX ? 0f : m_Velocity.x, FreezeY ? 0f : m_Velocity.y);
            }
            if (freezeRotation)
            {
                m_AngularVelocity = 0f;
            }
        }

        /// <summary>Moves the transform by velocity * dt (or to the MovePosition target) and turns it.</summary>
        internal void IntegratePosition(float dt)
        {
            Transform t = transform;
            Vector3 position = t.position;
            float x = position.x;
            float y = position.y;
            if (m_HasMoveTarget)
            {
                m_HasMoveTarget = false;
                x = m_MoveTargetX;
                y = m_MoveTargetY;
            }
            else
            {
                x += m_Velocity.x * dt;
                y += m_Velocity.y * dt;
            }
            if (x != position.x || y != position.y)
            {
                t.position = new Vector3(x, y, position.z);
            }
            if (m_AngularVelocity != 0f && !freezeRotation)
            {
                Vector3 euler = t.eulerAngles;
                t.eulerAngles = new Vector3(euler.x, euler.y, euler.z + m_AngularVelocity * dt);
            }
        }
    }
}
