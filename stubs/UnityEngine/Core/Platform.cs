// Stand-in for UnityEngine's platform services (engine not present): Application, Screen, PlayerPrefs, JsonUtility, Input, Camera, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>Platforms the engine reports.</summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	/// <summary>Application facts; persistentDataPath is set by the host.</summary>
	public static class Application
	{
		static string dataPath;
		/// <summary>Folder for saved data; setting it reloads PlayerPrefs from the file there.</summary>
		public static string persistentDataPath
		{
			// With no path set by the host, this is a folder under the system temp directory
			// rather than the platform-specific folder Unity reports.
			get => dataPath ??= Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-standin", "persistent")).FullName;
			set { dataPath = Directory.CreateDirectory(value).FullName; PlayerPrefs.Reload(); }
		}
		/// <summary>
		/// These are fixed values: the stub always reports a playing build and never the editor.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;
		/// <summary>
		/// Unlike Unity, platform can be set, and it defaults to Android whatever machine runs the
		/// code.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.example.game";
	}

	/// <summary>Screen size, set by the host (default 1080x1920).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		/// <summary>
		/// The safe area is always the whole screen here, whereas Unity insets it on devices with
		/// notches or rounded corners.
		/// </summary>
		public static Rect safeArea => new Rect(0f, 0f, width, height);
	}

	/// <summary>Key-value store saved as JSON in Application.persistentDataPath on Save.</summary>
	public static class PlayerPrefs
	{
		class Data { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, float> floats = new Dictionary<string, float>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
		static Data data;
		static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Data D => data ??= System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Data>(System.IO.File.ReadAllText(File)) ?? new Data() : new Data();
		internal static void Reload() => data = null;
		static void Clear(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
		public static void SetInt(string key, int value) { Clear(key); D.ints[key] = value; }
		public static void SetFloat(string key, float value) { Clear(key); D.floats[key] = value; }
		public static void SetString(string key, string value) { Clear(key); D.strings[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => D.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key);
		public static void DeleteKey(string key) => Clear(key);
		public static void DeleteAll() { D.ints.Clear(); D.floats.Clear(); D.strings.Clear(); }
		/// <summary>
		/// Prefs reach disk only through this call, whereas Unity also writes them when the
		/// application quits.
		/// </summary>
		public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(D, Formatting.Indented));
	}

	/// <summary>JSON with the engine's rules: public and [SerializeField] fields of [Serializable] types, no properties.</summary>
	public static class JsonUtility
	{
		sealed class Resolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t)
			{
				var r = new List<MemberInfo>();
				for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && !Cloner.Bases.Contains(b); b = b.BaseType)
					r.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serialized(f.FieldType)));
				return r;
			}
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms) =>
				GetSerializableMembers(type).Select(m => { var p = CreateProperty(m, MemberSerialization.Fields); p.Readable = p.Writable = true; p.Ignored = false; return p; }).ToList();
			protected override JsonObjectContract CreateObjectContract(Type t)
			{
				var c = base.CreateObjectContract(t);
				c.DefaultCreator = () => Cloner.New(t); c.DefaultCreatorNonPublic = false;
				return c;
			}
			static bool Serialized(Type t) =>
				t.IsPrimitive || t.IsEnum || t == typeof(string) ||
				(t.IsArray ? Serialized(t.GetElementType()) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serialized(t.GetGenericArguments()[0])
					: !typeof(Object).IsAssignableFrom(t) && Cloner.Serializable(t));
		}
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace, ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
		public static void FromJsonOverwrite(string json, object objectToOverwrite) { if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
	}

	/// <summary>Phase of a touch.</summary>
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>One finger on the screen.</summary>
	public struct Touch { public int fingerId, tapCount; public Vector2 position, deltaPosition; public float deltaTime; public TouchPhase phase; }

	/// <summary>Keys the host may press.</summary>
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1, Mouse2 }

	/// <summary>Pointer, touch and key state, set by the host; Down/Up hold for the frame after the change.</summary>
	public static partial class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3], pendDown = new bool[3], pendUp = new bool[3];
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), pendKeys = new HashSet<KeyCode>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static Touch GetTouch(int index) => touchList[index];
		public static bool GetMouseButton(int button) => held[button];
		public static bool GetMouseButtonDown(int button) => down[button];
		public static bool GetMouseButtonUp(int button) => up[button];
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		/// <summary>Host API: moves the pointer and sets button 0.</summary>
		public static void SetMouse(Vector3 position, bool button0) { mousePosition = position; SetMouseButton(0, button0); }
		/// <summary>Host API: presses or releases a mouse button.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed == held[button]) return;
			held[button] = pressed;
			if (pressed) pendDown[button] = true; else pendUp[button] = true;
		}
		/// <summary>Host API: GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) => pendKeys.Add(key);
		/// <summary>Host API: the touches of the coming frames.</summary>
		public static void SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { down[i] = pendDown[i]; up[i] = pendUp[i]; pendDown[i] = pendUp[i] = false; }
			keysDown = pendKeys; pendKeys = new HashSet<KeyCode>();
		}
		internal static void Reset()
		{
			foreach (var a in new[] { held, down, up, pendDown, pendUp }) Array.Clear(a, 0, 3);
			keysDown.Clear(); pendKeys.Clear(); touchList = new Touch[0]; mousePosition = Vector3.zero;
		}
	}

	/// <summary>An orthographic camera's projection math; rendering members live with the rendering stand-in.</summary>
	public partial class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		/// <summary>
		/// This defaults to true, whereas a new Unity camera is perspective, and the point
		/// conversions below use orthographic math whatever this is set to.
		/// </summary>
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		float? aspectSet;
		public float aspect { get => aspectSet ?? (float)Screen.width / Screen.height; set => aspectSet = value; }
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		/// <summary>Viewport (0..1) maps to camera position ± orthographicSize*aspect, ±orthographicSize; z is added to the camera's.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v) =>
			transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((l.x / (orthographicSize * aspect) + 1f) * 0.5f, (l.y / orthographicSize + 1f) * 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
	}

	/// <summary>Placeholder 2D collider; the physics stand-in adds its members.</summary>
	public partial class Collider2D : Behaviour { }

	/// <summary>Placeholder 2D collision data; the physics stand-in adds its members.</summary>
	public partial class Collision2D { }

	/// <summary>When a [RuntimeInitializeOnLoadMethod] runs (EngineLoop.RunInitializers calls them).</summary>
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
	[AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t0, Type t1 = null, Type t2 = null) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
	/// <summary>Inspector-only attributes: no effect here.</summary>
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8f) { } }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class MultilineAttribute : PropertyAttribute { public MultilineAttribute(int lines = 3) { } }
	public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
	public class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class ExecuteAlways : Attribute { }
	public sealed class DisallowMultipleComponent : Attribute { }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Serialization
{
	/// <summary>A field's former serialized name (inspector data only).</summary>
	public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Assertions
{
	/// <summary>Assertions that log when they fail, as in players.</summary>
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) => Debug.Assert(condition, message);
		public static void IsNotNull(object value, string message = null) => Debug.Assert(value is Object o ? o : value != null, message);
	}
}
