// Stand-in for UnityEngine's 2D colliders (engine not present): shapes in world space, no contacts solved.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Collider2D
    {
        public bool isTrigger;
        public bool usedByEffector;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on this object or its nearest parent that has one.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>World-space bounding box of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var s = GetShape();
                return s == null ? new Bounds(transform.position, Vector3.zero) : s.GetBounds();
            }
        }

        public bool OverlapPoint(Vector2 point) { var s = GetShape(); return s != null && s.Contains(point); }

        /// <summary>The shape's outline paths in local space, before the offset.</summary>
        internal virtual Vector2[][] LocalPaths() => new Vector2[0][];
        internal virtual Shape2D GetShape() => LocalPaths().Length == 0 ? null : Polygon(LocalPaths());

        internal Vector2 ToWorld(Vector2 local) => transform.TransformPoint(local + offset);

        internal Shape2D Polygon(Vector2[][] localPaths)
        {
            var paths = new Vector2[localPaths.Length][];
            for (var i = 0; i < paths.Length; i++) paths[i] = Array.ConvertAll(localPaths[i], ToWorld);
            return new Shape2D { Paths = paths };
        }
    }

    /// <summary>A rectangle (size, offset) turned and scaled with the transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[][] LocalPaths()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new[] { new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) } };
        }
    }

    /// <summary>A circle (radius, offset); the radius grows with the larger lossy scale axis.</summary>
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2[][] LocalPaths() =>
            new[] { Enumerable.Range(0, 24).Select(i => new Vector2(Mathf.Cos(i * Mathf.PI / 12f), Mathf.Sin(i * Mathf.PI / 12f)) * radius).ToArray() };

        internal override Shape2D GetShape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(ToWorld(Vector2.zero), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    /// <summary>Polygon paths in local space (even-odd filled); arrays are copied in and out.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[][] _paths = { new Vector2[0] };

        public Vector2[] points
        {
            get { return GetPath(0); }
            set { _paths = new[] { (Vector2[])(value ?? new Vector2[0]).Clone() }; }
        }

        public int pathCount
        {
            get { return _paths.Length; }
            set
            {
                var n = _paths.Length;
                Array.Resize(ref _paths, Math.Max(0, value));
                for (var i = n; i < _paths.Length; i++) _paths[i] = new Vector2[0];
            }
        }

        public Vector2[] GetPath(int index) => index < _paths.Length ? (Vector2[])_paths[index].Clone() : new Vector2[0];

        public void SetPath(int index, Vector2[] path)
        {
            if (index >= _paths.Length) pathCount = index + 1;
            _paths[index] = (Vector2[])path.Clone();
        }

        internal override Vector2[][] LocalPaths() => _paths;
    }
}
