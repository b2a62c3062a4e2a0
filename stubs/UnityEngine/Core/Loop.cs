// Stand-in for the engine's player loop (engine not present): EngineLoop host API, lifecycle messages, cloning, Time, Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>Host API: runs frames of the engine stand-in.</summary>
	public static class EngineLoop
	{
		/// <summary>Per frame: after pending loads, before Start/Update; right after FixedUpdate; after destroys. Reset: after all is gone.</summary>
		public static event Action FrameStarted, PhysicsStep, FrameEnded, Resetting;
		static List<Action> nextFrame = new List<Action>();

		/// <summary>Runs the action at the start of the next frame (before FrameStarted).</summary>
		internal static void Defer(Action a) => nextFrame.Add(a);

		/// <summary>Runs one frame of deltaTime (unscaled) seconds.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			var q = nextFrame; nextFrame = new List<Action>();
			foreach (var a in q) Guard(a);
			Raise(FrameStarted);
			Lifecycle.RunStarts();
			// FixedUpdate runs exactly once per Step with the frame's deltaTime, whatever
			// fixedDeltaTime holds. Unity instead runs it zero or more times per frame, in fixed
			// steps of fixedDeltaTime.
			Lifecycle.Run("FixedUpdate");
			Raise(PhysicsStep);
			Lifecycle.RunStarts();
			Lifecycle.Run("Update");
			Lifecycle.Run("LateUpdate");
			Lifecycle.FlushDestroys();
			Raise(FrameEnded);
		}

		/// <summary>Steps frames until cond holds (checked before each frame); false if maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> cond, float dt = 1f / 60f, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames; i++) { if (cond()) return true; Step(dt); }
			return cond();
		}

		/// <summary>Steps frames of dt until the given game-time span has passed.</summary>
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			var end = Time.unscaledTime + seconds - dt * 0.001f;
			do Step(dt); while (Time.unscaledTime < end);
		}

		/// <summary>Destroys every object and scene, zeroes Time, raises Resetting, leaves one empty active scene "Boot".</summary>
		public static void Reset()
		{
			foreach (var s in SceneManagement.SceneManager.AllScenes.ToArray())
				foreach (var r in s.roots.ToArray()) Lifecycle.DestroyNow(r);
			SceneManagement.SceneManager.Clear();
			Lifecycle.Clear();
			nextFrame.Clear();
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			Raise(Resetting);
			SceneManagement.SceneManager.EnsureBoot();
		}

		/// <summary>Calls the static [RuntimeInitializeOnLoadMethod] methods of the assemblies, BeforeSceneLoad ones first.</summary>
		public static void RunInitializers(params Assembly[] assemblies)
		{
			// Only BeforeSceneLoad is ordered first, and every other load type runs afterwards as
			// one group. Unity also runs SubsystemRegistration, AfterAssembliesLoaded and
			// BeforeSplashScreen methods earlier, each in its own stage.
			var ms = assemblies.SelectMany(x => x.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).OrderBy(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad ? 0 : 1);
			foreach (var x in ms.ToList()) Guard(() => { try { x.m.Invoke(null, null); } catch (TargetInvocationException e) { throw e.InnerException ?? e; } });
		}

		internal static void Raise(Action e) { if (e != null) foreach (Action h in e.GetInvocationList()) Guard(h); }
		internal static void Guard(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }
	}

	/// <summary>Lifecycle bookkeeping: reflection messages, enable state, start/update lists, destroys.</summary>
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly List<Component> enabled = new List<Component>();
		static readonly List<Component> pendingStart = new List<Component>();
		static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();

		static MethodInfo[] Methods(Type t, string name)
		{
			if (cache.TryGetValue((t, name), out var r)) return r;
			var list = new List<MethodInfo>();
			for (var b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return cache[(t, name)] = list.ToArray();
		}

		/// <summary>Calls the named method on target; with withArg a one-parameter overload taking arg is allowed. False if none.</summary>
		internal static bool Send(object target, string name, object arg, bool withArg)
		{
			MethodInfo pick = null;
			foreach (var m in Methods(target.GetType(), name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { if (pick == null) pick = m; if (arg == null || !withArg) break; }
				else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
			}
			if (pick == null) return false;
			try { pick.Invoke(target, pick.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		/// <summary>0: asset or detached, 1: in a scene being built (lifecycle waits), 2: live.</summary>
		static int State(GameObject go) { var s = go._transform.root.go.sceneData; return s == null ? 0 : s.building ? 1 : 2; }

		/// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object.</summary>
		internal static void Sync(Component c)
		{
			if (c.destroyed || c.go == null) return;
			var st = State(c.go);
			if (st == 1) return;
			bool active = st == 2 && c.go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake", null, false);
				if (c.destroyed) return;
				active = State(c.go) == 2 && c.go.activeInHierarchy;
			}
			bool en = active && (!(c is Behaviour b) || b._enabled);
			if (en && !c.enabledCalled)
			{
				c.enabledCalled = true; enabled.Add(c);
				if (!c.started) pendingStart.Add(c);
				Send(c, "OnEnable", null, false);
			}
			else if (!en && c.enabledCalled) Disable(c);
		}
		static void Disable(Component c) { c.enabledCalled = false; enabled.Remove(c); Send(c, "OnDisable", null, false); }

		internal static void SyncTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) Sync(c);
			foreach (var ch in go._transform._children.ToArray()) SyncTree(ch.go);
		}

		internal static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				var a = pendingStart.ToArray(); pendingStart.Clear();
				foreach (var c in a)
					if (!c.started && c.enabledCalled && !c.destroyed) { c.started = true; Send(c, "Start", null, false); }
			}
		}

		internal static void Run(string message)
		{
			foreach (var c in enabled.ToArray())
				if (c.enabledCalled && c.started && !c.destroyed) Send(c, message, null, false);
		}

		internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, t > 0f ? Time.time + t : float.NegativeInfinity));

		internal static void FlushDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
				if (due.Count == 0) return;
				destroyQueue.RemoveAll(d => d.due <= Time.time);
				foreach (var d in due) DestroyNow(d.obj);
			}
		}

		/// <summary>Destroys now: OnDisable for enabled components, OnDestroy for every component of a live object, then detaches.</summary>
		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject go)
			{
				bool live = State(go) != 0;
				var all = go.Tree(true).ToList();
				foreach (var g in all) foreach (var c in g.components.ToArray()) if (c.enabledCalled) Disable(c);
				foreach (var g in all) foreach (var c in g.components.ToArray()) if (!c.destroyed && (live || c.awoken)) Send(c, "OnDestroy", null, false);
				foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
				var p = go._transform._parent;
				if (p != null) p._children.Remove(go._transform); else SceneManagement.SceneManager.MoveRoot(go, null, false);
			}
			else if (o is Transform) Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
			else if (o is Component c)
			{
				if (c.enabledCalled) Disable(c);
				if (c.awoken || State(c.go) != 0) Send(c, "OnDestroy", null, false);
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else { Send(o, "OnDisable", null, false); Send(o, "OnDestroy", null, false); o.destroyed = true; }
		}

		/// <summary>Active GameObjects in loaded scenes (and DontDestroyOnLoad), hierarchy order.</summary>
		internal static IEnumerable<GameObject> LiveObjects() =>
			SceneManagement.SceneManager.AllScenes.ToArray().SelectMany(s => s.roots.ToArray()).SelectMany(r => r.Tree(false));

		internal static IEnumerable<Object> FindLive(Type t) => t == typeof(GameObject) ? LiveObjects()
			: LiveObjects().SelectMany(g => g.components.Where(c => !c.destroyed && t.IsInstanceOfType(c))).Cast<Object>();

		internal static void Clear() { enabled.Clear(); pendingStart.Clear(); destroyQueue.Clear(); }
	}

	/// <summary>Instantiate: clones trees and objects with the engine's serialization rules.</summary>
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		internal static readonly HashSet<Type> Bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

		internal static object New(Type t) =>
			t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? pose)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!parent) parent = null;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				var copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy._name = original.name + "(Clone)";
				return copy is ScriptableObject so ? ScriptableObject.Init(so) : copy;
			}
			var root = CloneTree(src, map, null);
			foreach (var kv in map.ToArray())
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
			root._name = src._name + "(Clone)";
			var st = src._transform; var rt = root._transform;
			if (parent != null)
			{
				rt._parent = parent; parent._children.Add(rt);
				if (worldSpace) { rt.position = st.position; rt.rotation = st.rotation; var ps = parent.lossyScale; var ls = st.lossyScale; rt._ls = new Vector3(ls.x / ps.x, ls.y / ps.y, ls.z / ps.z); }
			}
			else
			{
				rt._lp = st.position; rt._lr = st.rotation; rt._ls = st.lossyScale;
				SceneManagement.SceneManager.MoveRoot(root, PrefabScope.Active ? null : SceneManagement.SceneManager.Target, false);
			}
			if (pose.HasValue) { rt.position = pose.Value.pos; rt.rotation = pose.Value.rot; }
			Lifecycle.SyncTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, Transform parent)
		{
			var g = new GameObject(s._name, true) { _active = s._active, tag = s.tag, layer = s.layer };
			map[s] = g;
			foreach (var c in s.components)
			{
				if (c.destroyed) continue;
				var n = (Component)New(c.GetType());
				n.go = g; g.components.Add(n); map[c] = n;
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
			}
			g._transform = (Transform)g.components[0];
			g._transform.CopyFrom(s._transform);
			if (parent != null) { g._transform._parent = parent; parent._children.Add(g._transform); }
			foreach (var ch in s._transform._children) CloneTree(ch.go, map, g._transform);
			return g;
		}

		/// <summary>Copies serialized fields (public or [SerializeField]; every field of engine stand-in types), remapping through map.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType) && !Bases.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (t.Assembly != engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (TryCopy(f.FieldType, f.GetValue(src), map, out var v)) f.SetValue(dst, v);
				}
		}

		static bool Plain(Type t) => t.Namespace == null || !t.Namespace.StartsWith("System");
		internal static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && Plain(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract;

		static bool Copyable(Type t)
		{
			if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			// Arrays and Lists whose elements are themselves arrays or Lists pass here by
			// recursion. Unity's serializer skips such nested collections, so clones here keep
			// data that Unity would drop.
			if (t.IsArray) return Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			return t.IsValueType && t.Assembly == engine || Serializable(t);
		}

		/// <summary>Copies a field value by the engine's rules; false when the type is not serialized (field left as constructed).</summary>
		internal static bool TryCopy(Type t, object v, Dictionary<object, object> map, out object r)
		{
			r = null;
			if (!Copyable(t)) return false;
			// A null field of a serializable class, array or List stays null in the copy here.
			// Unity's serializer gives such a field a new empty instance when cloning.
			if (v == null) return true;
			if (typeof(Object).IsAssignableFrom(t)) { r = map.TryGetValue(v, out var m) ? m : v; return true; }
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType && t.Assembly == engine) { r = v; return true; }
			if (t.IsValueType) { CopyFields(v, v, map); r = v; return true; }
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = new List<object>();
				foreach (var e in (System.Collections.IEnumerable)v) { TryCopy(et, e, map, out var ce); items.Add(ce); }
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); r = a; }
				else { var l = (System.Collections.IList)Activator.CreateInstance(t); foreach (var e in items) l.Add(e); r = l; }
				return true;
			}
			if (map.TryGetValue(v, out var done)) { r = done; return true; }
			// The copy takes the value's runtime type. Unity's plain serializer stores by the
			// field's declared type, so there a derived instance comes back as the base type.
			r = New(v.GetType()); map[v] = r;
			CopyFields(v, r, map);
			return true;
		}
	}

	/// <summary>Game time, advanced by EngineLoop.Step.</summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// This is the sum of the step deltas given to EngineLoop.Step, not wall-clock time as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static float timeSinceLevelLoad => time - levelLoad;
		static float levelLoad;
		internal static void LevelLoaded() => levelLoad = time;
		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt; unscaledTime += dt;
			// No cap applies, so a large dt passes through in full. Unity limits deltaTime by
			// maximumDeltaTime.
			deltaTime = dt * timeScale; time += deltaTime; frameCount++;
		}
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoad = 0f; frameCount = 0; timeScale = 1f; }
	}

	/// <summary>Kind of a log message.</summary>
	public enum LogType { Error, Assert, Warning, Log, Exception }

	/// <summary>Logging: prints to stdout (when Echo) and raises Logged.</summary>
	public static class Debug
	{
		/// <summary>Host API: every message logged, with its type.</summary>
		public static event Action<LogType, string> Logged;
		/// <summary>Host API: print messages to stdout (default true).</summary>
		public static bool Echo { get; set; } = true;
		/// <summary>
		/// Fixed at false, whereas Unity returns true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;

		static void Write(LogType t, object message)
		{
			var s = message is null ? "Null" : message.ToString();
			if (Echo) Console.WriteLine(t == LogType.Log ? s : $"[{t}] {s}");
			Logged?.Invoke(t, s);
		}
		/// <summary>
		/// With no arguments the format is returned as written, so escaped braces such as {{ stay
		/// doubled. Unity always formats the string.
		/// </summary>
		static string Fmt(string f, object[] a) => a == null || a.Length == 0 ? f : string.Format(f, a);
		/// <summary>
		/// These log methods ignore the context object, whereas Unity uses it to link the message
		/// to that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context = null) => Write(LogType.Log, message);
		public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message);
		public static void LogError(object message, Object context = null) => Write(LogType.Error, message);
		public static void LogException(Exception exception, Object context = null) => Write(LogType.Exception, exception);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
		public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
		/// <summary>
		/// Draws nothing because the body is empty, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
	}
}
