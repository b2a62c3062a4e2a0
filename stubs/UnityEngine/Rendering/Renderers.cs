// Stand-in for UnityEngine's renderers (engine not present): they keep their state for the host; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Bounds come from points, not drawn geometry: WorldBox takes the min/max box of the sprite
    /// corners or line positions in world space, and a plain renderer or an empty point list gives
    /// a zero-size box at the transform.
    /// </summary>
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    /// <summary>A renderer: enabled, materials (instanced on first <c>material</c> read), sorting, bounds.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [NonSerialized] private bool _ownsMaterials;
        private MaterialPropertyBlock _block;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; _ownsMaterials = false; }
        }

        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterials = new[] { value }; _ownsMaterials = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!_ownsMaterials)
                {
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
                    _ownsMaterials = true;
                }
                return (Material[])sharedMaterials.Clone();
            }
            set { sharedMaterials = (Material[])value.Clone(); _ownsMaterials = true; }
        }

        /// <summary>World-space box (a point at the transform unless the extent is known).</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock block) => _block = block == null ? null : block.Copy();

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (_block != null) dest.CopyFrom(_block);
        }

        internal Bounds WorldBox(IEnumerable<Vector3> localPoints, bool local = true)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = -min;
            foreach (var p in localPoints)
            {
                var w = local ? transform.TransformPoint(p) : p;
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            if (min.x > max.x) return new Bounds(transform.position, Vector3.zero);
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                if (!sprite) return base.bounds;
                var b = sprite.bounds;
                Vector3 c = b.center, e = b.extents;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                return WorldBox(new[] { c - e, c + e, c + new Vector3(e.x, -e.y, 0f), c + new Vector3(-e.x, e.y, 0f) });
            }
        }
    }

    /// <summary>A polyline: positions (world or local), widths and colours.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;
        public bool loop;
        public int numCapVertices;
        public int numCornerVertices;
        public LineTextureMode textureMode;

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, Math.Max(0, value)); }
        }

        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        /// <summary>Copies up to positionCount positions; the count is unchanged.</summary>
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(_positions.Length, positions.Length));

        public int GetPositions(Vector3[] positions)
        {
            var n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }

        /// <summary>
        /// The line width is left out of this box, whereas Unity's LineRenderer bounds also take it
        /// in.
        /// </summary>
        public override Bounds bounds => WorldBox(_positions, !useWorldSpace);
    }

    /// <summary>A trail: settings only; it never records points.</summary>
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public void Clear() { }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the assigned sharedMesh itself, so edits reach every filter sharing it, while
        /// Unity copies a shared mesh on the first read of mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ? sharedMesh : (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }
}
