// Stand-in for the 2D physics engine's shape tests (engine not present): plain world-space geometry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A collider's shape in world space: a circle, or polygon paths filled even-odd.</summary>
    internal sealed class Shape2D
    {
        public Vector2[][] Paths;
        public Vector2 Center;
        public float Radius;
        public bool IsCircle => Paths == null;

        public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { Center = c, Radius = r }; }

        public bool Contains(Vector2 p)
        {
            if (IsCircle) return (p - Center).sqrMagnitude <= Radius * Radius;
            var inside = false;
            foreach (var path in Paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i], b = path[j];
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            return inside;
        }

        IEnumerable<(Vector2, Vector2)> Edges()
        {
            foreach (var path in Paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++) yield return (path[j], path[i]);
        }

        public bool Overlaps(Shape2D o)
        {
            if (IsCircle && o.IsCircle) return (Center - o.Center).magnitude <= Radius + o.Radius;
            if (IsCircle) return o.Overlaps(this);
            if (o.IsCircle)
            {
                if (Contains(o.Center)) return true;
                foreach (var (a, b) in Edges()) if (SegmentDistance(a, b, o.Center) <= o.Radius) return true;
                return false;
            }
            foreach (var (a, b) in Edges())
                foreach (var (c, d) in o.Edges())
                    if (SegmentsIntersect(a, b, c, d)) return true;
            foreach (var path in o.Paths) if (path.Length > 0 && Contains(path[0])) return true;
            foreach (var path in Paths) if (path.Length > 0 && o.Contains(path[0])) return true;
            return false;
        }

        /// <summary>Distance along a unit ray (0 from inside), -1 on a miss.</summary>
        public float Raycast(Vector2 origin, Vector2 dir)
        {
            if (Contains(origin)) return 0f;
            if (dir == Vector2.zero) return -1f;
            if (IsCircle)
            {
                var m = origin - Center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - Radius * Radius, disc = b * b - c;
                if (disc < 0f) return -1f;
                var t = -b - Mathf.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            var best = -1f;
            foreach (var (a, b) in Edges())
            {
                var e = b - a;
                var den = Cross(dir, e);
                if (Mathf.Abs(den) < 1e-9f) continue;
                var w = a - origin;
                float t = Cross(w, e) / den, u = Cross(w, dir) / den;
                if (t >= 0f && u >= 0f && u <= 1f && (best < 0f || t < best)) best = t;
            }
            return best;
        }

        public Bounds GetBounds()
        {
            if (IsCircle) return new Bounds(Center, new Vector3(Radius * 2f, Radius * 2f, 0f));
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (var path in Paths) foreach (var p in path) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
            if (min.x > max.x) return new Bounds();
            return new Bounds((min + max) * 0.5f, max - min);
        }

        public static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        public static float SegmentDistance(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            return (a + ab * t - p).magnitude;
        }

        public static bool SegmentsIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f))) return true;
            return (d1 == 0f && OnSegment(a, b, c)) || (d2 == 0f && OnSegment(a, b, d))
                || (d3 == 0f && OnSegment(c, d, a)) || (d4 == 0f && OnSegment(c, d, b));
        }

        static bool OnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return Math.Min(a.x, b.x) <= p.x && p.x <= Math.Max(a.x, b.x) && Math.Min(a.y, b.y) <= p.y && p.y <= Math.Max(a.y, b.y);
        }
    }
}
