// Stand-in for the Jelly Sprites asset's JellySprite: a soft body of Rigidbody2D points held by springs, no mesh;
// each ring point is held to its rest place around the centre, so a pushed body squashes and springs back upright.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On Start it builds a central point and a ring of eight points (Right, then counter-clockwise
/// every 45 degrees) as child objects with a Rigidbody2D and CircleCollider2D each, joined by
/// SpringJoint2Ds: each ring point to its rest place beside the centre and to the points one and two along.
/// ReferencePoints[0] is the central point, [1..8] the ring. The ring radius is half the object's
/// scale; nothing is drawn.
/// </summary>
public abstract class JellySprite : MonoBehaviour
{
    private const int RingPointCount = 8;
    private const float PointMass = 0.1f;
    private const float PointColliderRadius = 0.125f;

    public float m_Stiffness = 2.5f;
    public float m_DampingRatio;
    public float m_Drag = 2f;
    public int m_VertexDensity = 10;

    private bool m_AutoCreateVisualCuller = true;
    private bool m_IsPlayerJellySprite;
    private bool m_UpdateEverySecondFrame;
    private List<ReferencePoint> m_ReferencePoints = new List<ReferencePoint>();
    private ReferencePoint m_CentralPoint;
    private List<SpringJoint2D> m_Joints = new List<SpringJoint2D>();
    private List<AttachPoint> m_AttachPoints = new List<AttachPoint>();
    private List<Action> m_InitialisedCallbacks = new List<Action>();
    private bool m_Initialised;

    /// <summary>One physics point of the body.</summary>
    public class ReferencePoint
    {
        private GameObject m_GameObject;
        private Rigidbody2D m_Body2D;

        internal ReferencePoint(GameObject gameObject)
        {
            m_GameObject = gameObject;
            m_Body2D = gameObject.GetComponent<Rigidbody2D>();
        }

        public Rigidbody2D Body2D
        {
            get { return m_Body2D; }
        }

        public GameObject GameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }
    }

    /// <summary>A transform moved with the body's deformation, weighted over the nearest ring points.</summary>
    private class AttachPoint
    {
        public Transform Transform;
        public Vector3 RestLocalPosition;
        public int[] Points;
        public float[] Weights;
        public Vector2[] RestOffsets;
    }

    public bool AutoCreateVisualCuller
    {
        get { return m_AutoCreateVisualCuller; }
        set { m_AutoCreateVisualCuller = value; }
    }

    public bool IsPlayerJellySprite
    {
        get { return m_IsPlayerJellySprite; }
        set { m_IsPlayerJellySprite = value; }
    }

    public bool UpdateEverySecondFrame
    {
        get { return m_UpdateEverySecondFrame; }
        set { m_UpdateEverySecondFrame = value; }
    }

    /// <summary>Empty until Start has built the body.</summary>
    public List<ReferencePoint> ReferencePoints
    {
        get { return m_ReferencePoints; }
    }

    public ReferencePoint CentralPoint
    {
        get { return m_CentralPoint; }
    }

    /// <summary>Runs the callback once the body is built: at once if it already is.</summary>
    public void AddInitialisedCallback(Action callback)
    {
        if (callback == null)
        {
            return;
        }
        if (m_Initialised)
        {
            callback();
        }
        else
        {
            m_InitialisedCallbacks.Add(callback);
        }
    }

    /// <summary>Moves the root and the whole body so both sit at position; optionally stops every point.</summary>
    public void SetPosition(Vector3 position, bool resetVelocity)
    {
        Transform own = transform;
        if (m_CentralPoint == null)
        {
            own.position = position;
            return;
        }
        // The root goes to position and every point keeps its offset from the central point.
        Vector3 central = m_CentralPoint.transform.position;
        Vector3 current = own.position;
        own.position = new Vector3(position.x, position.y, current.z);
        foreach (ReferencePoint point in m_ReferencePoints)
        {
            Vector3 moved = point.transform.position;
            point.transform.position = new Vector3(moved.x + current.x - central.x, moved.y + current.y - central.y, moved.z);
            if (resetVelocity && point.Body2D != null)
            {
                point.Body2D.velocity = new Vector2(0f, 0f);
                point.Body2D.angularVelocity = 0f;
            }
        }
    }

    /// <summary>Applies m_Stiffness (spring frequency) and m_DampingRatio to every joint of the body.</summary>
    public void UpdateJoints()
    {
        foreach (SpringJoint2D joint in m_Joints)
        {
            if (joint != null)
            {
                joint.frequency = m_Stiffness;
                joint.dampingRatio = m_DampingRatio;
            }
        }
    }

    /// <summary>Makes the transform a child of the body that follows its deformation.</summary>
    public void AddAttachPoint(Transform attachTransform)
    {
        if (attachTransform == null)
        {
            return;
        }
        attachTransform.SetParent(transform, true);
        AttachPoint attach = new AttachPoint();
        attach.Transform = attachTransform;
        attach.RestLocalPosition = attachTransform.localPosition;
        if (m_CentralPoint != null && m_ReferencePoints.Count > 1)
        {
            Vector3 position = attachTransform.position;
            int count = Math.Min(3, m_ReferencePoints.Count - 1);
            List<int> order = new List<int>();
            for (int i = 1; i < m_ReferencePoints.Count; i++)
            {
                order.Add(i);
            }
            order.Sort((p, q) =>
            {
                int byDistance = DistanceTo(p, position).CompareTo(DistanceTo(q, position));
                return byDistance != 0 ? byDistance : p.CompareTo(q);
            });
            attach.Points = new int[count];
            attach.Weights = new float[count];
            attach.RestOffsets = new Vector2[count];
            float total = 0f;
            for (int i = 0; i < count; i++)
            {
                int index = order[i];
                attach.Points[i] = index;
                attach.Weights[i] = 1f / (DistanceTo(index, position) + 0.01f);
                attach.RestOffsets[i] = OffsetFromCentre(index);
                total += attach.Weights[i];
            }
            for (int i = 0; i < count; i++)
            {
                attach.Weights[i] /= total;
            }
        }
        m_AttachPoints.Add(attach);
    }

    /// <summary>Stops moving every attach point; the transforms themselves are left as they are.</summary>
    public void ClearAttachPoints()
    {
        m_AttachPoints.Clear();
    }

    private void Start()
    {
        if (m_ReferencePoints.Count == 0)
        {
            BuildBody();
        }
        m_Initialised = true;
        List<Action> callbacks = new List<Action>(m_InitialisedCallbacks);
        m_InitialisedCallbacks.Clear();
        foreach (Action callback in callbacks)
        {
            callback();
        }
    }

    private void LateUpdate()
    {
        foreach (AttachPoint attach in m_AttachPoints)
        {
            if (attach.Transform == null || attach.Points == null || m_CentralPoint == null)
            {
                continue;
            }
            float dx = 0f;
            float dy = 0f;
            for (int i = 0; i < attach.Points.Length; i++)
            {
                Vector2 offset = OffsetFromCentre(attach.Points[i]);
                dx += (offset.x - attach.RestOffsets[i].x) * attach.Weights[i];
                dy += (offset.y - attach.RestOffsets[i].y) * attach.Weights[i];
            }
            Vector3 scale = transform.localScale;
            float sx = Math.Abs(scale.x) > 1e-6f ? scale.x : 1f;
            float sy = Math.Abs(scale.y) > 1e-6f ? scale.y : 1f;
            Vector3 rest = attach.RestLocalPosition;
            attach.Transform.localPosition = new Vector3(rest.x + dx / sx, rest.y + dy / sy, rest.z);
        }
    }

    private float DistanceTo(int index, Vector3 position)
    {
        Vector3 point = m_ReferencePoints[index].transform.position;
        float dx = point.x - position.x;
        float dy = point.y - position.y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    private Vector2 OffsetFromCentre(int index)
    {
        Vector3 point = m_ReferencePoints[index].transform.position;
        Vector3 centre = m_CentralPoint.transform.position;
        return new Vector2(point.x - centre.x, point.y - centre.y);
    }

    private void BuildBody()
    {
        Transform own = transform;
        float scale = 1f;
        Transform walk = own;
        float sx = 1f;
        float sy = 1f;
        while (walk != null)
        {
            Vector3 local = walk.localScale;
            sx *= local.x;
            sy *= local.y;
            walk = walk.parent;
        }
        scale = Math.Max(Math.Abs(sx), Math.Abs(sy));
        if (scale < 1e-4f)
        {
            scale = 1f;
        }
        float ringRadius = 0.5f * scale;
        Vector3 centre = own.position;

        m_CentralPoint = CreatePoint("Central Point", centre);
        m_ReferencePoints.Add(m_CentralPoint);
        for (int i = 0; i < RingPointCount; i++)
        {
            double angle = i * (2.0 * Math.PI / RingPointCount);
            Vector3 position = new Vector3(centre.x + ringRadius * (float)Math.Cos(angle), centre.y + ringRadius * (float)Math.Sin(angle), centre.z);
            m_ReferencePoints.Add(CreatePoint("Reference Point " + i, position));
        }

        for (int i = 1; i <= RingPointCount; i++)
        {
            int next = i == RingPointCount ? 1 : i + 1;
            AddSpring(m_ReferencePoints[i], m_CentralPoint);
            AddSpring(m_ReferencePoints[i], m_ReferencePoints[next]);
            // The point two along: the ring does not fold up under gravity.
            AddSpring(m_ReferencePoints[i], m_ReferencePoints[(i + 1) % RingPointCount + 1]);
        }

        for (int i = 0; i < m_ReferencePoints.Count; i++)
        {
            Collider2D first = m_ReferencePoints[i].GameObject.GetComponent<Collider2D>();
            for (int j = i + 1; j < m_ReferencePoints.Count; j++)
            {
                Physics2D.IgnoreCollision(first, m_ReferencePoints[j].GameObject.GetComponent<Collider2D>());
            }
        }
    }

    private ReferencePoint CreatePoint(string pointName, Vector3 position)
    {
        GameObject point = new GameObject(pointName);
        point.layer = gameObject.layer;
        point.transform.SetParent(transform, true);
        point.transform.position = position;
        Rigidbody2D body = point.AddComponent<Rigidbody2D>();
        body.mass = PointMass;
        body.Drag = m_Drag;
        body.freezeRotation = true;
        CircleCollider2D collider = point.AddComponent<CircleCollider2D>();
        collider.radius = PointColliderRadius;
        JellySpriteReferencePoint marker = point.AddComponent<JellySpriteReferencePoint>();
        marker.ParentJellySprite = gameObject;
        return new ReferencePoint(point);
    }

    private void AddSpring(ReferencePoint from, ReferencePoint to)
    {
        SpringJoint2D joint = from.GameObject.AddComponent<SpringJoint2D>();
        joint.connectedBody = to.Body2D;
        joint.autoConfigureDistance = true;
        // The spring to the centre pulls to the point's rest place beside it, so the body springs back upright.
        joint.autoConfigureConnectedAnchor = to == m_CentralPoint;
        joint.frequency = m_Stiffness;
        joint.dampingRatio = m_DampingRatio;
        m_Joints.Add(joint);
    }
}
