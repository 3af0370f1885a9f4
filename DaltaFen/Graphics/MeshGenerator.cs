using DaltaFen.Maths;
using UnityEngine;

namespace DaltaFen.Graphics
{
    /// <summary>
    /// Flat meshes in the XY plane, facing -Z (towards a 2D camera).
    /// </summary>
    public static class MeshGenerator
    {
        /// <summary>
        /// A grid of resolution.x by resolution.y cells covering centreOffset ± extents. Vertices
        /// go row by row from the bottom, (resolution.x + 1) to a row, so the top row starts at
        /// index resolution.y * (resolution.x + 1). UVs run 0 to 1 across the grid.
        /// </summary>
        public static Mesh CreateGrid(Point resolution, Vector3 extents, Vector3 centreOffset)
        {
            int rowLength = resolution.x + 1;
            var vertices = new Vector3[rowLength * (resolution.y + 1)];
            var uv = new Vector2[vertices.Length];

            for (int y = 0; y <= resolution.y; y++)
            {
                for (int x = 0; x <= resolution.x; x++)
                {
                    float u = (float)x / resolution.x;
                    float v = (float)y / resolution.y;
                    vertices[y * rowLength + x] = centreOffset + new Vector3(Mathf.Lerp(-extents.x, extents.x, u), Mathf.Lerp(-extents.y, extents.y, v), 0);
                    uv[y * rowLength + x] = new Vector2(u, v);
                }
            }

            // Two clockwise triangles per cell.
            var triangles = new int[resolution.x * resolution.y * 6];
            int index = 0;
            for (int y = 0; y < resolution.y; y++)
            {
                for (int x = 0; x < resolution.x; x++)
                {
                    int bottomLeft = y * rowLength + x;
                    int topLeft = bottomLeft + rowLength;

                    triangles[index++] = bottomLeft;
                    triangles[index++] = topLeft;
                    triangles[index++] = topLeft + 1;
                    triangles[index++] = bottomLeft;
                    triangles[index++] = topLeft + 1;
                    triangles[index++] = bottomLeft + 1;
                }
            }

            return CreateMesh(vertices, uv, triangles);
        }

        /// <summary>
        /// A square of side 2 * halfSize centred on the origin.
        /// </summary>
        public static Mesh CreateQuad(float halfSize)
        {
            var vertices = new[]
            {
                new Vector3(-halfSize, -halfSize, 0),
                new Vector3(-halfSize, halfSize, 0),
                new Vector3(halfSize, halfSize, 0),
                new Vector3(halfSize, -halfSize, 0),
            };
            var uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };

            return CreateMesh(vertices, uv, new[] { 0, 1, 2, 0, 2, 3 });
        }

        private static Mesh CreateMesh(Vector3[] vertices, Vector2[] uv, int[] triangles)
        {
            var mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            return mesh;
        }
    }
}
