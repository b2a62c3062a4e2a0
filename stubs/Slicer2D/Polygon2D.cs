// Stand-in for the 2D slicer package's geometry (package not present): polygons in doubles, booleans over Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using UnityEngine;

/// <summary>A 2D point in double precision.</summary>
public class Vector2D
{
    public double x, y;
    public Vector2D(double x, double y) { this.x = x; this.y = y; }
    public Vector2D(Vector2 v) : this(v.x, v.y) { }
    public Vector2 ToVector2() => new Vector2((float)x, (float)y);
}

/// <summary>A line segment from A to B.</summary>
public class Pair2D
{
    public Vector2D A, B;
    public Pair2D(Vector2D a, Vector2D b) { A = a; B = b; }
}

/// <summary>Point, segment and polygon tests.</summary>
public static class Math2D
{
    static double Cross(Vector2D o, Vector2D a, Vector2D b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

    public static bool LineIntersectLine(Pair2D p, Pair2D q)
    {
        double d1 = Cross(p.A, p.B, q.A), d2 = Cross(p.A, p.B, q.B), d3 = Cross(q.A, q.B, p.A), d4 = Cross(q.A, q.B, p.B);
        return d1 * d2 < 0 && d3 * d4 < 0;
    }

    public static bool PointInPoly(Vector2D p, Polygon2D poly)
    {
        var inside = false;
        foreach (var (a, b) in poly.Edges())
            if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
        return inside;
    }

    public static bool PolyInPoly(Polygon2D outer, Polygon2D inner)
    {
        if (inner.pointsList.Count == 0 || !inner.pointsList.All(p => PointInPoly(p, outer))) return false;
        return !inner.Edges().Any(e => SliceIntersectPoly(new Pair2D(e.Item1, e.Item2), outer));
    }

    public static bool SliceIntersectPoly(Pair2D slice, Polygon2D poly)
    {
        return poly.Edges().Any(e => LineIntersectLine(slice, new Pair2D(e.Item1, e.Item2)));
    }
}

/// <summary>A polygon: outer points and optional holes.</summary>
public class Polygon2D
{
    public enum PolygonType { Rectangle, Circle, Pentagon, Hexagon, Triangle }

    internal const int Precision = 6;

    public List<Vector2D> pointsList = new List<Vector2D>();
    public List<Polygon2D> holesList = new List<Polygon2D>();

    public Polygon2D() { }

    public Polygon2D(List<Vector2D> points, List<Polygon2D> holes = null)
    {
        pointsList = new List<Vector2D>(points);
        if (holes != null) holesList = new List<Polygon2D>(holes);
    }

    /// <summary>A regular shape whose corners lie at distance <paramref name="size"/> from the origin (first corner up).</summary>
    public static Polygon2D Create(PolygonType type, float size = 1f)
    {
        int n = type == PolygonType.Triangle ? 3 : type == PolygonType.Rectangle ? 4 : type == PolygonType.Pentagon ? 5
            : type == PolygonType.Hexagon ? 6 : 24;
        var start = type == PolygonType.Rectangle ? Math.PI / 4 : Math.PI / 2;
        var poly = new Polygon2D();
        for (var i = 0; i < n; i++)
        {
            var a = start + 2 * Math.PI * i / n;
            poly.pointsList.Add(new Vector2D(Math.Cos(a) * size, Math.Sin(a) * size));
        }
        return poly;
    }

    internal IEnumerable<(Vector2D, Vector2D)> Edges()
    {
        foreach (var ring in new[] { this }.Concat(holesList))
            for (int i = 0, j = ring.pointsList.Count - 1; i < ring.pointsList.Count; j = i++)
                yield return (ring.pointsList[j], ring.pointsList[i]);
    }

    Polygon2D Map(Func<Vector2D, Vector2D> f)
    {
        return new Polygon2D(pointsList.Select(f).ToList(), holesList.Select(h => h.Map(f)).ToList());
    }

    public Polygon2D ToOffset(Vector2D pos) => Map(p => new Vector2D(p.x + pos.x, p.y + pos.y));
    public Polygon2D ToWorldSpace(Transform t) => Map(p => new Vector2D((Vector2)t.TransformPoint(p.ToVector2())));
    public Polygon2D ToLocalSpace(Transform t) => Map(p => new Vector2D((Vector2)t.InverseTransformPoint(p.ToVector2())));

    public bool PointInPoly(Vector2D point) => Math2D.PointInPoly(point, this);
    public bool PolyInPoly(Polygon2D poly) => Math2D.PolyInPoly(this, poly);
    public double GetArea() => Math.Abs(Clipper.Area(ToPaths()));
    public Vector2[] ToVector2Array() => pointsList.Select(p => p.ToVector2()).ToArray();

    internal PathsD ToPaths()
    {
        var paths = new PathsD();
        foreach (var ring in new[] { this }.Concat(holesList))
        {
            var path = new PathD();
            foreach (var p in ring.pointsList) path.Add(new PointD(p.x, p.y));
            paths.Add(path);
        }
        return paths;
    }

    /// <summary>A path inside an odd number of others is a hole of the smallest one holding it.</summary>
    internal static List<Polygon2D> FromPaths(PathsD paths)
    {
        var rings = paths.Where(p => p.Count >= 3)
            .Select(p => new Polygon2D(p.Select(q => new Vector2D(q.x, q.y)).ToList())).ToList();
        Func<Polygon2D, Polygon2D, bool> inside = (r, o) => r != o && Math2D.PointInPoly(r.pointsList[0], o);
        var outers = rings.Where(r => rings.Count(o => inside(r, o)) % 2 == 0).ToList();
        foreach (var hole in rings.Except(outers))
            outers.Where(o => inside(hole, o)).OrderBy(o => o.GetArea()).FirstOrDefault()?.holesList.Add(hole);
        return outers;
    }
}

/// <summary>The result of a slice: the pieces (world space) and the objects made for them.</summary>
public class Slice2D
{
    public List<Polygon2D> polygons = new List<Polygon2D>();
    public List<GameObject> gameObjects = new List<GameObject>();
    public List<Vector2D> slice = new List<Vector2D>();
}
