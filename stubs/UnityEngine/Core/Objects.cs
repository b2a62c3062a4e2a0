// Stand-in for UnityEngine's object model (engine not present): Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Base of engine objects; a destroyed object equals null and is false as a bool.</summary>
	public class Object
	{
		static int nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal string _name;
		[NonSerialized] readonly int id = ++nextId;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => _name ?? "";
		internal virtual void SetName(string v) => _name = v;
		public int GetInstanceID() => id;
		public override string ToString() => this ? $"{name} ({GetType().FullName})" : "null";
		public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
		public override int GetHashCode() => id;
		public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace = false) => Cloner.Clone(original, parent, instantiateInWorldSpace, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent = null) => Cloner.Clone(original, parent, false, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		/// <summary>Destroys at the end of the current frame, or after t seconds of game time.</summary>
		public static void Destroy(Object obj, float t = 0f) { if (obj) Lifecycle.QueueDestroy(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so an asset is destroyed like any scene object,
		/// whereas Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Lifecycle.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) SceneManager.MoveRoot(go.transform.root.go, SceneManager.Ddol, true);
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Lifecycle.FindLive(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Lifecycle.FindLive(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Lifecycle.FindLive(type).ToArray();
	}

	/// <summary>Options of SendMessage.</summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	/// <summary>An object in a scene (an asset when made inside a PrefabScope); its first component is its Transform.</summary>
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal bool _active = true;
		[NonSerialized] internal SceneData sceneData; // roots only

		internal GameObject(string name, bool bare) { _name = name; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			_name = name;
			this.components.Add(_transform = new Transform { go = this });
			SceneManager.MoveRoot(this, PrefabScope.Active ? null : SceneManager.Target, false);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (_transform._parent == null || _transform._parent.go.activeInHierarchy);
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Scene scene => new Scene(_transform.root.go.sceneData);
		public bool CompareTag(string t) => tag == t;
		public void SetActive(bool value) { if (_active != value) { _active = value; Lifecycle.SyncTree(this); } }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		/// <summary>Adds the [RequireComponent] types first; Awake/OnEnable run at once when live and active.</summary>
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return _transform;
			if (type == typeof(RectTransform)) return _transform as RectTransform ?? _transform.ReplaceWithRect();
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
			// [DisallowMultipleComponent] is never checked, so a second instance is always added,
			// whereas Unity refuses to add it.
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Lifecycle.Sync(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			for (var t = _transform; t != null; t = t._parent) if (includeInactive || t.go.activeInHierarchy) r.AddRange(t.go.GetComponents<T>());
			return r.ToArray();
		}

		/// <summary>This object and its descendants, depth first; inactive branches skipped unless asked.</summary>
		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in _transform._children.ToArray())
				foreach (var g in ch.go.Tree(includeInactive)) yield return g;
		}

		public void SendMessage(string methodName, object value = null) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		/// <summary>Calls the named method (no parameter, or one taking value) on every component.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in components.ToArray()) if (!c.destroyed) any |= Lifecycle.Send(c, methodName, value, true);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver! ({name})");
		}

		/// <summary>Finds an active object by name, or by a '/' separated path.</summary>
		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var g in Lifecycle.LiveObjects())
			{
				if (g._name != parts[0] || name.StartsWith("/") && g._transform._parent != null) continue;
				var t = parts.Length == 1 ? g._transform : g._transform.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// A tag that is not defined gives null, or an empty array for the plural form, in this
		/// stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Lifecycle.LiveObjects().FirstOrDefault(g => g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Lifecycle.LiveObjects().Where(g => g.tag == tag).ToArray();
	}

	/// <summary>Base of everything attached to a GameObject.</summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, enabledCalled, started;

		internal override string GetName() => go != null ? go.name : base.GetName();
		internal override void SetName(string v) { if (go != null) go.name = v; else base.SetName(v); }
		public GameObject gameObject => go;
		public Transform transform => go?._transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.CompareTag(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
	}

	/// <summary>A component that can be enabled or disabled.</summary>
	public class Behaviour : Component
	{
		[NonSerialized] internal bool _enabled = true;
		public bool enabled { get => _enabled; set { if (_enabled != value) { _enabled = value; Lifecycle.Sync(this); } } }
		public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
	}

	/// <summary>Base of game scripts; the loop calls their messages by reflection.</summary>
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);
	}

	/// <summary>Data asset object; Awake/OnEnable run on creation.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) => Init((ScriptableObject)Cloner.New(type));
		internal static ScriptableObject Init(ScriptableObject so) { Lifecycle.Send(so, "Awake", null, false); Lifecycle.Send(so, "OnEnable", null, false); return so; }
	}

	/// <summary>Host API: GameObjects created inside the scope are assets (in no scene, no lifecycle).</summary>
	public sealed class PrefabScope : IDisposable
	{
		static int depth;
		internal static bool Active => depth > 0;
		bool disposed;
		public PrefabScope() => depth++;
		public void Dispose() { if (!disposed) { disposed = true; depth--; } }
	}
}
