// Stand-in for the 2D slicer package's Slicer2D and Slicer2DController (package not present): objects
// sliced by their collider's shape over Clipper2; pieces become copies holding a PolygonCollider2D.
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

    /// <summary>Every handler is offered each object about to be sliced; any false keeps it whole.</summary>
    public static event Func<GameObject, bool> CheckGrobalEvent;

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook()
    {
        EngineLoop.Resetting += () => { Registered.Clear(); CheckGrobalEvent = null; };
    }

    public static List<Slicer2D> GetList() => Registered.Where(s => s).ToList();

    public static bool CheckGlobal(GameObject target)
    {
        var ok = true;
        if (CheckGrobalEvent != null)
            foreach (Func<GameObject, bool> h in CheckGrobalEvent.GetInvocationList()) ok &= h(target);
        return ok;
    }

    protected virtual void OnEnable() { if (!Registered.Contains(this)) Registered.Add(this); }
    protected virtual void OnDisable() => Registered.Remove(this);
    protected virtual void OnDestroy() => Registered.Remove(this);

    /// <summary>The collider's shape in local space (a circle as a 24-gon).</summary>
    public Polygon2D GetPolygon()
    {
        var c = GetComponent<Collider2D>();
        var rings = c ? c.LocalPaths().Select(r => new Polygon2D(r.Select(p => new Vector2D(p + c.offset)).ToList())).ToList() : null;
        return rings == null || rings.Count == 0 ? new Polygon2D() : new Polygon2D(rings[0].pointsList, rings.Skip(1).ToList());
    }

    public Slice2D LinearSlice(Pair2D slice)
    {
        var result = API.LinearSlice(GetPolygon().ToWorldSpace(transform), slice);
        if (result.polygons.Count > 0) PerformResult(result.polygons, result);
        return result;
    }

    /// <summary>Replaces this object by a copy per world-space piece, shaped by a PolygonCollider2D.</summary>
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
        /// <summary>Splits along a segment; no pieces unless it crosses the polygon fully.</summary>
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

        /// <summary>The parts outside and inside the slice polygon; none when they do not overlap.</summary>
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

/// <summary>Turns a swipe (left button press to release) into a cut of the objects it crosses.</summary>
public class Slicer2DController : MonoBehaviour
{
    public static event Action<List<Slice2D>> SliceResultEvent;

    /// <summary>While it holds positions, each press and release is taken from it instead of the pointer.</summary>
    public IPressPositionQueue PressPositionQueue { get; set; }

    private bool _pressed;
    private Vector2 _from;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var p = Pointer();
            if (p == null) return;
            _from = Take(PressPositionQueue?.DownPosition) ?? p.Value;
            _pressed = true;
        }
        if (_pressed && Input.GetMouseButtonUp(0))
        {
            _pressed = false;
            Slice(_from, Take(PressPositionQueue?.UpPosition) ?? Pointer() ?? _from);
        }
    }

    static Vector2? Take(Queue<Vector3> queue) => queue != null && queue.Count > 0 ? (Vector2)queue.Dequeue() : (Vector2?)null;

    static Vector2? Pointer()
    {
        var cam = Camera.main;
        return cam ? (Vector2)cam.ScreenToWorldPoint(Input.mousePosition) : (Vector2?)null;
    }

    /// <summary>Cuts each object the world segment crosses, unless Slicer2D.CheckGrobalEvent refuses it.</summary>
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
