// Stand-in for UnityEngine.Joint2D, AnchoredJoint2D, DistanceJoint2D and SpringJoint2D: keep two bodies at a distance.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Joins the Rigidbody2D on its own object to connectedBody (or to a fixed world point when
    /// there is none). Anchors are the body centres unless autoConfigureConnectedAnchor places the
    /// connected anchor under the own anchor when the joint is first solved.
    /// </summary>
    public class Joint2D : Behaviour
    {
        private Rigidbody2D m_ConnectedBody;
        private float m_BreakForce = float.PositiveInfinity;

        // Solver state for the current step.
        internal float AccumulatedImpulse;
        internal bool Broken;

        public Rigidbody2D connectedBody
        {
            get { return m_ConnectedBody; }
            set
            {
                m_ConnectedBody = value;
                Reconfigure();
            }
        }

        public float breakForce
        {
            get { return m_BreakForce; }
            set { m_BreakForce = value; }
        }

        internal Rigidbody2D OwnBody
        {
            get { return gameObject.GetComponent<Rigidbody2D>(); }
        }

        internal virtual void Reconfigure()
        {
        }

        /// <summary>Soft joints act on velocities; rigid ones also correct positions after the move.</summary>
        internal virtual bool IsRigid
        {
            get { return true; }
        }

        internal virtual float TargetDistance
        {
            get { return 0f; }
        }

        internal virtual float Frequency
        {
            get { return 0f; }
        }

        internal virtual float DampingRatio
        {
            get { return 0f; }
        }

        /// <summary>World positions of both anchors; false when the joint cannot act.</summary>
        internal virtual bool GetAnchors(out float ax, out float ay, out float bx, out float by)
        {
            ax = ay = bx = by = 0f;
            return false;
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        private bool m_AutoConfigureConnectedAnchor;
        /// <summary>
        /// Nothing in this stub sets this, so the own anchor is always the body centre; in Unity,
        /// anchor and connectedAnchor are public settable properties.
        /// </summary>
        private Vector2 m_Anchor;
        private Vector2 m_ConnectedAnchor;
        private bool m_AnchorConfigured;

        public bool autoConfigureConnectedAnchor
        {
            get { return m_AutoConfigureConnectedAnchor; }
            set
            {
                m_AutoConfigureConnectedAnchor = value;
                m_AnchorConfigured = false;
            }
        }

        internal override void Reconfigure()
        {
            m_AnchorConfigured = false;
        }

        internal override bool GetAnchors(out float ax, out float ay, out float bx, out float by)
        {
            ax = ay = bx = by = 0f;
            Rigidbody2D own = OwnBody;
            if (own == null)
            {
                return false;
            }
            Physics2D.BodyPointToWorld(own, m_Anchor.x, m_Anchor.y, out ax, out ay);
            Rigidbody2D other = connectedBody;
            if (!m_AnchorConfigured)
            {
                m_AnchorConfigured = true;
                if (m_AutoConfigureConnectedAnchor)
                {
                    if (other != null)
                    {
                        float lx, ly;
                        Physics2D.WorldToBodyPoint(other, ax, ay, out lx, out ly);
                        m_ConnectedAnchor = new Vector2(lx, ly);
                    }
                    else
                    {
                        m_ConnectedAnchor = new Vector2(ax, ay);
                    }
                }
                OnAnchorsConfigured(ax, ay, other);
            }
            if (other != null)
            {
                Physics2D.BodyPointToWorld(other, m_ConnectedAnchor.x, m_ConnectedAnchor.y, out bx, out by);
            }
            else
            {
                bx = m_ConnectedAnchor.x;
                by = m_ConnectedAnchor.y;
            }
            return true;
        }

        internal virtual void OnAnchorsConfigured(float ax, float ay, Rigidbody2D other)
        {
        }

        /// <summary>Current distance between the anchors, used to auto-configure a distance.</summary>
        internal float CurrentAnchorDistance(float ax, float ay, Rigidbody2D other)
        {
            float bx, by;
            if (other != null)
            {
                Physics2D.BodyPointToWorld(other, m_ConnectedAnchor.x, m_ConnectedAnchor.y, out bx, out by);
            }
            else
            {
                bx = m_ConnectedAnchor.x;
                by = m_ConnectedAnchor.y;
            }
            float dx = bx - ax;
            float dy = by - ay;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    /// <summary>A rigid rod: the anchors stay exactly distance apart.</summary>
    public sealed class DistanceJoint2D : AnchoredJoint2D
    {
        private bool m_AutoConfigureDistance = true;
        private float m_Distance = 1f;

        public bool autoConfigureDistance
        {
            get { return m_AutoConfigureDistance; }
            set { m_AutoConfigureDistance = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = Math.Max(0.005f, value); }
        }

        internal override float TargetDistance
        {
            get { return m_Distance; }
        }

        internal override void OnAnchorsConfigured(float ax, float ay, Rigidbody2D other)
        {
            if (m_AutoConfigureDistance)
            {
                m_Distance = Math.Max(0.005f, CurrentAnchorDistance(ax, ay, other));
            }
        }
    }

    /// <summary>A spring of frequency (Hz) and damping ratio towards distance; frequency 0 is rigid.</summary>
    public sealed class SpringJoint2D : AnchoredJoint2D
    {
        private bool m_AutoConfigureDistance = true;
        private float m_Distance = 1f;
        private float m_Frequency = 1f;
        private float m_DampingRatio;

        public bool autoConfigureDistance
        {
            get { return m_AutoConfigureDistance; }
            set { m_AutoConfigureDistance = value; }
        }

        public float distance
        {
            get { return m_Distance; }
            set { m_Distance = Math.Max(0.005f, value); }
        }

        public float frequency
        {
            get { return m_Frequency; }
            set { m_Frequency = Math.Max(0f, value); }
        }

        public float dampingRatio
        {
            get { return m_DampingRatio; }
            set { m_DampingRatio = Math.Max(0f, value); }
        }

        internal override bool IsRigid
        {
            get { return m_Frequency <= 0f; }
        }

        internal override float TargetDistance
        {
            get { return m_Distance; }
        }

        internal override float Frequency
        {
            get { return m_Frequency; }
        }

        internal override float DampingRatio
        {
            get { return m_DampingRatio; }
        }

        internal override void OnAnchorsConfigured(float ax, float ay, Rigidbody2D other)
        {
            if (m_AutoConfigureDistance)
            {
                m_Distance = Math.Max(0.005f, CurrentAnchorDistance(ax, ay, other));
            }
        }
    }
}
