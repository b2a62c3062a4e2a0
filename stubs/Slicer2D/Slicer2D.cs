// Stand-in for the 2D slicer package's Slicer2D and Slicer2DController (package not present): sliceable
// objects take their polygon from their collider; cuts are Clipper2 boolean operations; pieces become
// copies of the object with a PolygonCollider2D of the piece's shape.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A sliceable object; every enabled one is in <see cref="GetList"/>.</summary>
public class Slicer2D : MonoBehaviour
{
    private static readonly List<Slicer2D> Registered = new List<Slicer2D>();

    /// <summary>Each object about to be sliced is offered to every handler; any false keeps it from being sliced.</summary>
    public static event Func<GameObject, bool> CheckGrobalEvent;

#pragma warning disable CA2255
    [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
    internal static void Hook()
    {
        EngineLoop.Resetting += () => { Registered.Clear(); CheckGrobalEvent = null; };
    }

    public static List<Slicer2D> GetList() { return Registered.Where(s => s).ToList(); }

    /// <summary>Runs every handler; true when none refused (or there are none).</summary>
    public static bool CheckGlobal(GameObject target)
    {
        var ok = true;
        if (CheckGrobalEvent != null)
            foreach (Func<GameObject, bool> h in CheckGrobalEvent.GetInvocationList()) ok &= h(target);
        return ok;
    }

    protected virtual void OnEnable() { if (!Registered.Contains(this)) Registered.Add(this); }
    protected virtual void OnDisable() { Registered.Remove(this); }
    protected virtual void OnDestroy() { Registered.Remove(this); }

    /// <summary>The collider's shape in local space (polygon, box, or a 24-gon for a circle); empty without one.</summary>
    public Polygon2D GetPolygon()
    {
        var poly = new Polygon2D();
        Vector2[] pts = null;
        var c = GetComponent<Collider2D>();
        var pc = c as PolygonCollider2D;
        var box = c as BoxCollider2D;
        var circle = c as CircleCollider2D;
        if (pc != null)
        {
            pts = pc.GetPath(0);
            for (var i = 1; i < pc.pathCount; i++)
                poly.holesList.Add(new Polygon2D(pc.GetPath(i).Select(p => new Vector2D(p + pc.offset)).ToList()));
        }
        else if (box != null)
        {
            float x = box.size.x / 2f, y = box.size.y / 2f;
            pts = new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
        }
        else if (circle != null)
            pts = Polygon2D.Create(Polygon2D.PolygonType.Circle, circle.radius).ToVector2Array();
        if (pts != null) poly.pointsList = pts.Select(p => new Vector2D(p + c.offset)).ToList();
        return poly;
    }

    /// <summary>Cuts this object along a world-space segment that crosses it; the pieces replace it.</summary>
    public Slice2D LinearSlice(Pair2D slice)
    {
        var result = API.LinearSlice(GetPolygon().ToWorldSpace(transform), slice);
        if (result.polygons.Count > 0) PerformResult(result.polygons, result);
        return result;
    }

    /// <summary>Replaces this object by one copy per world-space piece, each with the piece as its PolygonCollider2D.</summary>
    public List<GameObject> PerformResult(List<Polygon2D> result, Slice2D slice)
    {
        var made = new List<GameObject>();
        foreach (var piece in result)
        {
            var go = Instantiate(gameObject, transform.position, transform.rotation, transform.parent);
            go.name = name;
            go.transform.localScale = transform.localScale;
            foreach (var c in go.GetComponents<Collider2D>())
                if (!(c is PolygonCollider2D)) Object.DestroyImmediate(c);
            var pc = go.GetComponent<PolygonCollider2D>();
            if (!pc) pc = go.AddComponent<PolygonCollider2D>();
            var local = piece.ToLocalSpace(go.transform);
            pc.offset = Vector2.zero;
            pc.pathCount = 1 + local.holesList.Count;
            pc.SetPath(0, local.ToVector2Array());
            for (var i = 0; i < local.holesList.Count; i++) pc.SetPath(i + 1, local.holesList[i].ToVector2Array());
            made.Add(go);
        }
        if (slice != null)
        {
            if (slice.polygons != result) slice.polygons = new List<Polygon2D>(result);
            slice.gameObjects = made;
        }
        Destroy(gameObject);
        return made;
    }

    /// <summary>Polygon cuts in world space.</summary>
    public static class API
    {
        /// <summary>Splits a polygon along a segment; pieces only when the segment crosses it fully (two or more).</summary>
        public static Slice2D LinearSlice(Polygon2D polygon, Pair2D slice)
        {
            var result = new Slice2D { slice = new List<Vector2D> { slice.A, slice.B } };
            double dx = slice.B.x - slice.A.x, dy = slice.B.y - slice.A.y, len = Math.Sqrt(dx * dx + dy * dy);
            if (len <= 0) return result;
            double nx = -dy / len * 5e-4, ny = dx / len * 5e-4;
            var cut = new PathsD { new PathD {
                new PointD(slice.A.x - nx, slice.A.y - ny), new PointD(slice.B.x - nx, slice.B.y - ny),
                new PointD(slice.B.x + nx, slice.B.y + ny), new PointD(slice.A.x + nx, slice.A.y + ny) } };
            var pieces = Polygon2D.FromPaths(Clipper.Difference(polygon.ToPaths(), cut, FillRule.EvenOdd, Polygon2D.Precision));
            if (pieces.Count >= 2) result.polygons = pieces;
            return result;
        }

        /// <summary>Cuts a polygon by another: the parts outside and inside it; none when they do not overlap.</summary>
        public static Slice2D PolygonSlice(Polygon2D polygon, Polygon2D slicePolygon)
        {
            var result = new Slice2D { slice = new List<Vector2D>(slicePolygon.pointsList) };
            PathsD subject = polygon.ToPaths(), clip = slicePolygon.ToPaths();
            var inside = Clipper.Intersect(subject, clip, FillRule.EvenOdd, Polygon2D.Precision);
            if (Math.Abs(Clipper.Area(inside)) < 1e-9) return result;
            result.polygons = Polygon2D.FromPaths(Clipper.Difference(subject, clip, FillRule.EvenOdd, Polygon2D.Precision));
            result.polygons.AddRange(Polygon2D.FromPaths(inside));
            return result;
        }
    }
}

/// <summary>Where the controller takes presses and releases from while it holds positions (world space).</summary>
public interface IPressPositionQueue
{
    Queue<Vector3> DownPosition { get; }
    Queue<Vector3> UpPosition { get; }
}

/// <summary>Turns a pointer swipe (press to release, left button) into a cut of the sliceable objects the segment crosses.</summary>
public class Slicer2DController : MonoBehaviour
{
    /// <summary>Raised with the slices of one swipe when something was cut into pieces.</summary>
    public static event Action<List<Slice2D>> SliceResultEvent;

    /// <summary>While it holds positions, each press and release is taken from it instead of the pointer.</summary>
    public IPressPositionQueue PressPositionQueue { get; set; }

    public bool IsPressed { get; private set; }
    public Vector2 PressPosition { get; private set; }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var p = Pointer();
            if (p == null) return;
            PressPosition = Take(PressPositionQueue?.DownPosition) ?? p.Value;
            IsPressed = true;
        }
        if (IsPressed && Input.GetMouseButtonUp(0))
        {
            IsPressed = false;
            Slice(PressPosition, Take(PressPositionQueue?.UpPosition) ?? Pointer() ?? PressPosition);
        }
    }

    static Vector2? Take(Queue<Vector3> queue) { return queue != null && queue.Count > 0 ? (Vector2)queue.Dequeue() : (Vector2?)null; }

    static Vector2? Pointer()
    {
        var cam = Camera.main;
        return cam ? (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) : (Vector2?)null;
    }

    /// <summary>Cuts along a world segment: each crossed object is offered to Slicer2D.CheckGrobalEvent, then sliced.</summary>
    public List<Slice2D> Slice(Vector2 from, Vector2 to)
    {
        var results = new List<Slice2D>();
        var line = new Pair2D(new Vector2D(from), new Vector2D(to));
        if ((to - from).sqrMagnitude <= 0f) return results;
        foreach (var s in Slicer2D.GetList())
        {
            if (!s || !s.enabled || !s.gameObject.activeInHierarchy) continue;
            if (!Math2D.SliceIntersectPoly(line, s.GetPolygon().ToWorldSpace(s.transform))) continue;
            if (!Slicer2D.CheckGlobal(s.gameObject)) continue;
            var r = s.LinearSlice(line);
            if (r.polygons.Count > 0) results.Add(r);
        }
        if (results.Count > 0) SliceResultEvent?.Invoke(results);
        return results;
    }
}
