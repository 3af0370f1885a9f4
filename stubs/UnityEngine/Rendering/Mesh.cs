// Stand-in for UnityEngine.Mesh (+ MeshTopology): keeps vertices, uvs and index lists, and computes bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5,
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private List<int[]> m_SubMeshIndices = new List<int[]>();
        private List<MeshTopology> m_SubMeshTopologies = new List<MeshTopology>();
        private Bounds m_Bounds;

        public Mesh()
        {
        }

        /// <summary>Local-space bounds: set, or computed by RecalculateBounds.</summary>
        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        /// <summary>A copy of the vertex positions (assign an array to change them).</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>A copy of the first texture coordinates.</summary>
        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public int[] GetIndices(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshIndices.Count)
            {
                return new int[0];
            }

            return (int[])m_SubMeshIndices[submesh].Clone();
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(submesh));
            }

            while (m_SubMeshIndices.Count <= submesh)
            {
                m_SubMeshIndices.Add(new int[0]);
                m_SubMeshTopologies.Add(MeshTopology.Triangles);
            }

            m_SubMeshIndices[submesh] = indices != null ? (int[])indices.Clone() : new int[0];
            m_SubMeshTopologies[submesh] = topology;
        }

        /// <summary>Bounds = the box around all vertices (empty at the origin without vertices).</summary>
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }

            Bounds result = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                result.Encapsulate(m_Vertices[i]);
            }

            m_Bounds = result;
        }

        /// <summary>Normals are not kept (nothing reads them); nothing to do.</summary>
        public void RecalculateNormals()
        {
        }
    }
}
