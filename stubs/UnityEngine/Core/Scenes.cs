// Stand-in for UnityEngine.SceneManagement, AsyncOperation and Resources (engine not present): scenes filled by host builders, assets from files or host registrations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>An operation that completes on a later frame.</summary>
	public class AsyncOperation
	{
		Action<AsyncOperation> done;
		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		/// <summary>Raised when done; a handler added after completion runs at once.</summary>
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) EngineLoop.Guard(() => value(this)); else done += value; }
			remove => done -= value;
		}
		internal void Finish()
		{
			isDone = true; progress = 1f;
			var d = done; done = null;
			if (d != null) foreach (Action<AsyncOperation> h in d.GetInvocationList()) EngineLoop.Guard(() => h(this));
		}
	}

	/// <summary>Result of Resources.LoadAsync.</summary>
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>Assets by path: host-registered prefabs, JSON files as ScriptableObjects, files through registered loaders.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<(Type type, string ext, Func<string, Object> load)> loaders = new List<(Type, string, Func<string, Object>)>();
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		/// <summary>Host API: folder holding the files (default: Resources/ beside the program).</summary>
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Host API: the prefab Load returns for path (make it inside a PrefabScope).</summary>
		public static void RegisterPrefab(string path, GameObject prefab) => prefabs[Norm(path)] = prefab;
		/// <summary>Host API: loads objects of type from files path + extension (e.g. ".png").</summary>
		public static void RegisterLoader(Type type, string extension, Func<string, Object> loader) => loaders.Add((type, extension, loader));
		internal static void ClearCache() => cache.Clear();
		static string Norm(string p) => p.Replace('\\', '/').Trim('/');

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			path = Norm(path);
			if (prefabs.TryGetValue(path, out var p) && p)
			{
				if (type.IsAssignableFrom(typeof(GameObject))) return p;
				if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return p.GetComponent(type);
			}
			foreach (var kv in cache) if (kv.Key.Item1 == path && type.IsInstanceOfType(kv.Value) && kv.Value) return kv.Value;
			Object r = null;
			foreach (var l in loaders)
			{
				var file = Path.Combine(Root, path + l.ext);
				if (type.IsAssignableFrom(l.type) && File.Exists(file)) { r = l.load(file); if (r) break; }
			}
			var json = Path.Combine(Root, path + ".json");
			if (!r && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(json))
			{
				var so = (ScriptableObject)Cloner.New(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(json), so);
				r = ScriptableObject.Init(so);
			}
			if (!r) return null;
			if (string.IsNullOrEmpty(r._name)) r._name = Path.GetFileName(path);
			return cache[(path, r.GetType())] = r;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest();
			EngineLoop.Defer(() => { r.asset = Load(path, type); r.Finish(); });
			return r;
		}
		/// <summary>
		/// The body is empty: unlike Unity, nothing is unloaded, and the cache keeps the asset, so
		/// a later Load returns the same object.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		/// <summary>
		/// No asset is released and the load cache is kept; the operation only completes on a later
		/// frame.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); EngineLoop.Defer(op.Finish); return op; }
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>How a scene load treats the loaded scenes.</summary>
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int nextHandle;
		public readonly int handle = ++nextHandle;
		public string name, path;
		public int buildIndex = -1;
		public bool isLoaded = true, building;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	/// <summary>A loaded (or once loaded) scene.</summary>
	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData data;
		internal Scene(SceneData d) { data = d; }
		public string name => data?.name;
		public string path => data?.path;
		public int handle => data?.handle ?? 0;
		public int buildIndex => data?.buildIndex ?? -1;
		public bool isLoaded => data != null && data.isLoaded;
		public int rootCount => data?.roots.Count ?? 0;
		public bool IsValid() => data != null;
		public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
		public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
		public static bool operator ==(Scene a, Scene b) => a.data == b.data;
		public static bool operator !=(Scene a, Scene b) => a.data != b.data;
		public bool Equals(Scene o) => data == o.data;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => handle;
		public override string ToString() => name;
	}

	/// <summary>Loads and unloads scenes; a scene is filled by the builder the host registered for its path.</summary>
	public static class SceneManager
	{
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> buildOrder = new List<string>();
		static SceneData active, ddol, building;

		static SceneManager() => EnsureBoot();

		/// <summary>Host API: fills the scene at scenePath when it loads (new GameObjects go into it).</summary>
		public static void RegisterBuilder(string scenePath, Action builder)
		{
			if (!builders.ContainsKey(scenePath)) buildOrder.Add(scenePath);
			builders[scenePath] = builder;
		}

		internal static SceneData Target => building ?? active ?? EnsureBoot();
		internal static SceneData Ddol => ddol ??= new SceneData { name = "DontDestroyOnLoad", path = "" };
		internal static IEnumerable<SceneData> AllScenes => ddol != null ? loaded.Append(ddol) : loaded;
		internal static void Clear() { loaded.Clear(); active = ddol = building = null; }
		internal static SceneData EnsureBoot()
		{
			if (loaded.Count == 0) { var b = new SceneData { name = "Boot", path = "" }; loaded.Add(b); active = b; }
			return active ??= loaded[0];
		}
		/// <summary>Makes go a root of scene to (null: no scene); with sync its lifecycle follows.</summary>
		internal static void MoveRoot(GameObject go, SceneData to, bool sync)
		{
			go.sceneData?.roots.Remove(go);
			go.sceneData = to;
			to?.roots.Add(go);
			if (sync) Lifecycle.SyncTree(go);
		}

		public static int sceneCount => loaded.Count;
		public static Scene GetActiveScene() { EnsureBoot(); return new Scene(active); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || !loaded.Contains(scene.data)) return false;
			active = scene.data; return true;
		}
		public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
		public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name || s.path == name));
		public static Scene GetSceneByPath(string scenePath) => new Scene(loaded.FirstOrDefault(s => s.path == scenePath));
		public static Scene CreateScene(string sceneName)
		{
			var s = new SceneData { name = sceneName, path = "" };
			loaded.Add(s); active ??= s;
			return new Scene(s);
		}
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if (go.transform.parent != null) { Debug.LogError("Only root GameObjects can be moved to a scene."); return; }
			if (scene.isLoaded) MoveRoot(go, scene.data, true);
		}

		static string Resolve(string nameOrPath) =>
			builders.ContainsKey(nameOrPath) ? nameOrPath : buildOrder.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == nameOrPath) ?? nameOrPath;

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
		/// <summary>Loads the scene (by name or path) on the next frame: Single unloads the others first and makes it active.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			EngineLoop.Defer(() => DoLoad(sceneName, mode, op));
			return op;
		}

		static void DoLoad(string path, LoadSceneMode mode, AsyncOperation op)
		{
			if (!op.allowSceneActivation) { op.progress = 0.9f; EngineLoop.Defer(() => DoLoad(path, mode, op)); return; }
			path = Resolve(path);
			if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
			// buildIndex is the position at which the host first registered this path's builder,
			// or -1 for a path with no builder, instead of Unity's build settings order.
			var sd = new SceneData { name = Path.GetFileNameWithoutExtension(path), path = path, buildIndex = buildOrder.IndexOf(path) };
			loaded.Add(sd);
			if (mode == LoadSceneMode.Single || active == null) { active = sd; Time.LevelLoaded(); }
			if (builders.TryGetValue(path, out var build))
			{
				var prev = building; building = sd; sd.building = true;
				try { build(); } catch (Exception e) { Debug.LogException(e); }
				finally { building = prev; sd.building = false; }
			}
			foreach (var r in sd.roots.ToArray()) Lifecycle.SyncTree(r);
			op.Finish();
		}

		static void Unload(SceneData s)
		{
			foreach (var r in s.roots.ToArray()) Lifecycle.DestroyNow(r);
			s.isLoaded = false;
			loaded.Remove(s);
			if (active == s) active = loaded.FirstOrDefault();
		}

		static bool CanUnload(SceneData s)
		{
			if (s == null || !loaded.Contains(s)) return false;
			if (loaded.Count > 1) return true;
			Debug.LogWarning("Unloading the last loaded scene is not supported.");
			return false;
		}
		/// <summary>Unloads at once, destroying its objects.</summary>
		public static bool UnloadScene(Scene scene) { if (!CanUnload(scene.data)) return false; Unload(scene.data); return true; }
		public static bool UnloadScene(string sceneName) => UnloadScene(GetSceneByName(sceneName));
		/// <summary>Unloads on the next frame; null when the scene is not loaded.</summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!CanUnload(scene.data)) return null;
			var op = new AsyncOperation();
			EngineLoop.Defer(() => { if (loaded.Contains(scene.data)) Unload(scene.data); op.Finish(); });
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
	}
}
