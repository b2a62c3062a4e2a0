// Stand-in for UnityEngine's Shader, Material, MaterialPropertyBlock and Mesh (engine not present):
// named properties and mesh arrays are kept; nothing is compiled or uploaded.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A shader known by name only.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        /// <summary>
        /// Any name gives a shader in this stub, made on first request and reused after. Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!Found.TryGetValue(name, out s) || !s) Found[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!Ids.TryGetValue(name, out id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    /// <summary>Named values (colours, floats, vectors, textures) keyed by property id.</summary>
    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> Values = new Dictionary<int, object>();

        public bool isEmpty => Values.Count == 0;
        public void Clear() => Values.Clear();
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
        internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.Values) Values[kv.Key] = kv.Value; }
        internal T Get<T>(string name, T fallback) { object v; return Values.TryGetValue(Shader.PropertyToID(name), out v) && v is T t ? t : fallback; }
        public void SetColor(int id, Color v) => Values[id] = v;
        public void SetColor(string name, Color v) => SetColor(Shader.PropertyToID(name), v);
        public Color GetColor(string name) => Get(name, new Color(0f, 0f, 0f, 0f));
        public void SetFloat(int id, float v) => Values[id] = v;
        public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
        public float GetFloat(string name) => Get(name, 0f);
        public void SetVector(int id, Vector4 v) => Values[id] = v;
        public void SetVector(string name, Vector4 v) => SetVector(Shader.PropertyToID(name), v);
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTexture(int id, Texture v) => Values[id] = v;
        public void SetTexture(string name, Texture v) => SetTexture(Shader.PropertyToID(name), v);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }

    /// <summary>A material: its shader, render queue and property values.</summary>
    public class Material : Object
    {
        private readonly MaterialPropertyBlock _p = new MaterialPropertyBlock();
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; name = ""; color = Color.white; }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            _p.CopyFrom(source._p);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string name, Color v) => _p.SetColor(name, v);
        public Color GetColor(string name) => _p.GetColor(name);
        public void SetFloat(string name, float v) => _p.SetFloat(name, v);
        public float GetFloat(string name) => _p.GetFloat(name);
        public void SetVector(string name, Vector4 v) => _p.SetVector(name, v);
        public Vector4 GetVector(string name) => _p.GetVector(name);
        public void SetTexture(string name, Texture v) => _p.SetTexture(name, v);
        public Texture GetTexture(string name) => _p.GetTexture(name);
    }

    /// <summary>Mesh arrays; the getters return copies as the engine does.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        private int[] _triangles = new int[0];

        public Mesh() => name = "";

        public Bounds bounds { get; set; }
        public int vertexCount => _vertices.Length;
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

        public void SetVertices(List<Vector3> v) => _vertices = v.ToArray();
        /// <summary>
        /// Only UV channel 0 is kept here; other channels are silently dropped, whereas Unity
        /// stores each channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) _uv = v.ToArray(); }
        /// <summary>
        /// The submesh argument is ignored, so each call replaces the single triangle list, and
        /// bounds are not recalculated. Unity keeps separate submeshes and recalculates bounds by
        /// default.
        /// </summary>
        public void SetTriangles(int[] t, int submesh) => _triangles = (int[])t.Clone();
        public void SetTriangles(List<int> t, int submesh) => _triangles = t.ToArray();

        public void Clear()
        {
            _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _colors = new Color[0]; _triangles = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = _vertices.Aggregate(Vector3.Min), max = _vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the normalized sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (var i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                var f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            _normals = n.Select(v => v.normalized).ToArray();
        }
    }
}
