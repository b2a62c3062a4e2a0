/*
 * Splits a simple polygon into triangles by ear clipping. Triangulate uses the signed Area to put
 * the vertex indices in counterclockwise order. It then walks three consecutive remaining vertices
 * at a time and asks Snip whether they form a convex ear with no other remaining vertex inside,
 * tested through InsideTriangle. Each accepted ear is emitted and its middle vertex is dropped.
 * The result is a flat array of index triples into the constructor's points.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace CutTheBalloon.Polygon
{

    class Triangulator
    {
        private List<Vector2> mPoints = new List<Vector2>();

        public Triangulator(Vector2[] points)
        {
            mPoints = new List<Vector2>(points);
        }

        public int[] Triangulate()
        {
            List<int> indices = new List<int>();

            int n = mPoints.Count;
            // Fewer than three points give an empty array.
            if (n < 3)
                return indices.ToArray();

            int[] V = new int[n];
            // V lists point indices so the polygon always runs counterclockwise with positive
            // area: kept as is when Area is positive, reversed otherwise.
            if (Area() > 0)
            {
                for (int v = 0; v < n; v++)
                    V[v] = v;
            }
            else
            {
                for (int v = 0; v < n; v++)
                    V[v] = (n - 1) - v;
            }

            int nv = n;
            // Loop guard, reset after every accepted ear. If 2*nv tries in a row find no ear, as
            // with a degenerate or self-intersecting outline, the triangles found so far are
            // returned.
            int count = 2 * nv;
            for (int m = 0, v = nv - 1; nv > 2;)
            {
                if ((count--) <= 0)
                    return indices.ToArray();

                int u = v;
                if (nv <= u)
                    u = 0;
                v = u + 1;
                if (nv <= v)
                    v = 0;
                int w = v + 1;
                if (nv <= w)
                    w = 0;

                if (Snip(u, v, w, nv, V))
                {
                    int a, b, c, s, t;
                    a = V[u];
                    b = V[v];
                    c = V[w];
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(c);
                    m++;
                    // Shifts the rest of V down one slot, removing the clipped middle vertex.
                    for (s = v, t = v + 1; t < nv; s++, t++)
                        V[s] = V[t];
                    nv--;
                    count = 2 * nv;
                }
            }

            // Reversing the whole list also reverses each triple, since its length is a multiple
            // of three, so every triangle leaves in clockwise order.
            indices.Reverse();
            return indices.ToArray();
        }

        private float Area()
        {
            int n = mPoints.Count;
            float A = 0.0f;
            int p = n - 1;

            for (int q = 0; q < n; p = q++)
            {
                Vector2 pval = mPoints[p];
                Vector2 qval = mPoints[q];

                A += pval.x * qval.y - qval.x * pval.y;
            }
            // Shoelace formula. For (0,0),(1,0),(1,1),(0,1) the terms are 0,0,1,1, so the area is
            // 2*0.5=1, positive for counterclockwise.
            return (A * 0.5f);
        }

        private bool Snip(int u, int v, int w, int n, int[] V)
        {
            Vector2 A = mPoints[V[u]];
            Vector2 B = mPoints[V[v]];
            Vector2 C = mPoints[V[w]];
            // Cross product of AB and AC. A value not above Mathf.Epsilon means B is a reflex or
            // collinear corner, which cannot be an ear.
            if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
                return false;

            for (int s = 0; s < n; s++)
            {
                // The triangle's own three corners are not tested against it.
                if ((s == u) || (s == v) || (s == w))
                    continue;
                Vector2 P = mPoints[V[s]];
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

            // For a counterclockwise triangle P is inside when all three edge cross products are
            // non-negative, so a point on an edge also counts as inside and blocks the ear.
            return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
        }
    }
}
