/*
 * Splits a polygon, given as its vertices in order, into triangles by ear clipping and returns a
 * flat array of point indices, three per triangle. Triangulate first orders the vertex indices by
 * the sign of the polygon's area, then repeatedly clips a convex vertex whose triangle holds no
 * other remaining vertex, until two vertices remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulator
{
    private List<Vector2> m_points = new List<Vector2>();

    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        // Fewer than three points give an empty array.
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];

        // Sets up the orientation of the triangulation.
        if (Area() > 0)
        {
            // Positive signed area means counter-clockwise order, kept as is; otherwise the
            // indices are reversed so the clipping loop always walks counter-clockwise.
            for (int v = 0; v < n; v++)
            {
                V[v] = v;
            }
        }
        else
        {
            for (int v = 0; v < n; v++)
            {
                V[v] = (n - 1) - v;
            }
        }

        // Counts the number of times the code might get stuck (anti-deadlock condition);
        int nv = n;
        // count allows two full passes without clipping an ear; when it runs out, the triangles
        // found so far are returned without the final reversal.
        int count = 2 * nv;
        int T = 0;

        // v is the index of the last point in the list.
        int v_next = nv - 1;

        while (nv > 2)
        {
            // Detects a deadlock.
            if ((count--) <= 0)
                return indices.ToArray();

            // u, v_next and w are three consecutive positions in V that wrap to 0: with nv 4 and
            // v_next 3, u is 3, v_next 0 and w 1.
            int u = v_next;
            if (nv <= u) u = 0;
            v_next = u + 1;
            if (nv <= v_next) v_next = 0;
            int w = v_next + 1;
            if (nv <= w) w = 0;

            if (Snip(u, v_next, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u];
                b = V[v_next];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                T++;
                s = v_next;
                // Removes the clipped middle vertex by shifting the later entries left one place.
                for (t = v_next + 1; t < nv; t++)
                {
                    V[s] = V[t];
                    s++;
                }
                nv--;
                /* resets the counter */
                count = 2 * nv;
            }
        }

        // Reversing the whole list reverses each triangle's winding as well as the triangle order.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area()
    {
        int n = m_points.Count;
        float A = 0.0f;
        // Shoelace formula: for the unit square (0,0),(1,0),(1,1),(0,1) the sum is 2 and the area
        // 1.
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        // Rejects the ear when the cross product of AB and AC is below Epsilon, that is a
        // clockwise or collinear corner.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;
        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
                continue;
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }
        return true;
    }

    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // P counts as inside when it lies left of or on every edge, so a vertex on an edge also
        // blocks the ear.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
};
