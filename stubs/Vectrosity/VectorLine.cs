// Stand-in for Vectrosity (VectorLine, LineType, Joins): line objects that keep their points and style and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous = 0,
        Discrete = 1,
        Points = 2,
    }

    public enum Joins
    {
        Fill = 0,
        Weld = 1,
        None = 2,
    }

    /// <summary>
    /// A line of 2D (points2) or 3D (points3) points. The point list given to the constructor is
    /// used as is; a list given only a capacity is filled with that many zero points (the game's
    /// aim line relies on this).
    /// </summary>
    public class VectorLine
    {
        private static Camera s_Camera3D;

        private List<Vector2> m_Points2;
        private List<Vector3> m_Points3;
        private List<float> m_Widths = new List<float>();
        private List<Color32> m_Colors = new List<Color32>();
        private float m_LineWidth;
        private Color m_Color = Color.white;
        private GameObject m_GameObject;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType)
        {
            this.name = name;
            m_Points2 = points ?? new List<Vector2>();
            if (m_Points2.Count == 0 && m_Points2.Capacity > 0)
            {
                m_Points2.AddRange(new Vector2[m_Points2.Capacity]);
            }

            m_LineWidth = width;
            this.lineType = lineType;
            active = true;
        }

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType)
        {
            this.name = name;
            m_Points3 = points ?? new List<Vector3>();
            if (m_Points3.Count == 0 && m_Points3.Capacity > 0)
            {
                m_Points3.AddRange(new Vector3[m_Points3.Capacity]);
            }

            m_LineWidth = width;
            this.lineType = lineType;
            active = true;
        }

        public bool active { get; set; }

        public bool continuousTexture { get; set; }

        public Joins joins { get; set; }

        public int layer { get; set; }

        public LineType lineType { get; set; }

        public Material material { get; set; }

        public string name { get; set; }

        public List<Vector2> points2
        {
            get { return m_Points2; }
            set { m_Points2 = value; }
        }

        public List<Vector3> points3
        {
            get { return m_Points3; }
            set { m_Points3 = value; }
        }

        public bool smoothColor { get; set; }

        public bool smoothWidth { get; set; }

        public Texture texture { get; set; }

        public static void SetCamera3D()
        {
            s_Camera3D = Camera.main;
        }

        public static void SetCamera3D(Camera camera)
        {
            s_Camera3D = camera;
        }

        /// <summary>A 2D-screen line through the points (made and drawn at once).</summary>
        public static VectorLine SetLine(Color color, params Vector3[] points)
        {
            VectorLine line = new VectorLine("Line", new List<Vector3>(points), 1f, LineType.Continuous);
            line.SetColor(color);
            line.Draw();
            return line;
        }

        /// <summary>A line in world space through the points (made and drawn at once).</summary>
        public static VectorLine SetLine3D(Color color, params Vector3[] points)
        {
            VectorLine line = new VectorLine("Line3D", new List<Vector3>(points), 1f, LineType.Continuous);
            line.SetColor(color);
            line.Draw3D();
            return line;
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line != null)
            {
                line.active = false;
                if (line.m_GameObject != null)
                {
                    UnityEngine.Object.Destroy(line.m_GameObject);
                }
            }

            line = null;
        }

        /// <summary>Draws nothing.</summary>
        public void Draw()
        {
        }

        /// <summary>Draws nothing; like the real line, a 3D line has a GameObject, named after the line.</summary>
        public void Draw3D()
        {
            if (m_GameObject == null)
            {
                // Only Draw3D makes a GameObject here, so a 2D line never has one in this stub,
                // unlike Vectrosity, whose constructor gives every line a GameObject.
                m_GameObject = new GameObject(name);
            }
            m_GameObject.name = name;
        }

        /// <summary>Refills points3 (keeping its count) with a Catmull-Rom curve through the given points.</summary>
        public void MakeSpline(Vector3[] splinePoints)
        {
            if (m_Points3 == null || splinePoints == null || splinePoints.Length == 0 || m_Points3.Count == 0)
            {
                return;
            }

            int count = m_Points3.Count;
            int segments = splinePoints.Length - 1;
            for (int i = 0; i < count; i++)
            {
                if (segments == 0)
                {
                    m_Points3[i] = splinePoints[0];
                    continue;
                }

                float position = count == 1 ? 0f : i / (float)(count - 1) * segments;
                int segment = Math.Min((int)position, segments - 1);
                float t = position - segment;
                Vector3 p0 = splinePoints[Math.Max(segment - 1, 0)];
                Vector3 p1 = splinePoints[segment];
                Vector3 p2 = splinePoints[segment + 1];
                Vector3 p3 = splinePoints[Math.Min(segment + 2, segments)];
                float t2 = t * t;
                float t3 = t2 * t;
                m_Points3[i] = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }
        }

        public void SetColor(Color color)
        {
            m_Color = color;
            m_Colors.Clear();
        }

        public void SetColors(List<Color32> lineColors)
        {
            m_Colors = lineColors != null ? new List<Color32>(lineColors) : new List<Color32>();
        }

        public void SetWidth(float width, int index)
        {
            while (m_Widths.Count <= index)
            {
                m_Widths.Add(m_LineWidth);
            }

            if (index >= 0)
            {
                m_Widths[index] = width;
            }
        }

        public void SetWidths(List<float> lineWidths)
        {
            m_Widths = lineWidths != null ? new List<float>(lineWidths) : new List<float>();
        }
    }
}
