// Stand-in for Unity's Time, Input, KeyCode, Debug, PlayerPrefs, Application, Screen, SystemInfo, Random and the script attributes (headless engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Every frame advances time by this fixed step, scaled by timeScale, where Unity measures
		/// real elapsed time.
		/// </summary>
		public const float Step = 1f / 30f;
		internal static double s_Time, s_Unscaled, s_LevelLoad;
		static float s_Delta = Step, s_Scale = 1f;
		internal static void Reset() { s_Time = s_Unscaled = s_LevelLoad = 0; s_Scale = 1f; s_Delta = Step; }
		internal static void Advance() { s_Delta = Step * s_Scale; s_Time += s_Delta; s_Unscaled += Step; }
		public static float timeScale { get { return s_Scale; } set { s_Scale = Math.Max(0f, value); } }
		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		/// <summary>
		/// This gives the raw frame delta, where Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		/// <summary>
		/// This counts fixed unscaled steps, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoad); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return (float)s_Time; } }
		/// <summary>
		/// The value is only stored and no delta is capped by it here, unlike Unity.
		/// </summary>
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get { return Engine.Frame; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122, Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>();
		static readonly bool[] s_MDown = new bool[3], s_MUp = new bool[3], s_MHeld = new bool[3];
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool anyKey { get { return s_Held.Count > 0 || s_Down.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		public static string inputString { get { return ""; } }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || s_Down.Contains(key); }
		public static bool GetMouseButtonDown(int b) { return b >= 0 && b < 3 && s_MDown[b]; }
		public static bool GetMouseButtonUp(int b) { return b >= 0 && b < 3 && s_MUp[b]; }
		public static bool GetMouseButton(int b) { return b >= 0 && b < 3 && (s_MHeld[b] || s_MDown[b]); }
		/// <summary>
		/// Axes and buttons always read zero or false and any name is accepted, where Unity throws
		/// for a name not set up in its input settings.
		/// </summary>
		public static float GetAxis(string name) { return 0f; }
		public static float GetAxisRaw(string name) { return 0f; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static bool GetButton(string name) { return false; }

		// Host side: a key press seen as both down and up during the next frame.
		public static void PressKey(KeyCode key) { s_Down.Add(key); s_Up.Add(key); }
		public static void SetKeyHeld(KeyCode key, bool held) { if (held) s_Held.Add(key); else s_Held.Remove(key); }
		// Host side: mouse button state for the next frame.
		public static void SetMouseButton(int button, bool down, bool held, bool up) { s_MDown[button] = down; s_MHeld[button] = held; s_MUp[button] = up; }
		internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); for (int i = 0; i < 3; i++) { s_MDown[i] = false; s_MUp[i] = false; } }
		internal static void Reset() { EndFrame(); s_Held.Clear(); for (int i = 0; i < 3; i++) s_MHeld[i] = false; mousePosition = Vector3.zero; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// This is always false, where Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static bool developerConsoleVisible { get; set; }
		static string Text(object m) { return m == null ? "Null" : m.ToString(); }
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.WriteLine("WARNING: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Engine.LogException(exception); }
		public static void LogException(Exception exception, Object context) { Engine.LogException(exception); }
		/// <summary>
		/// A failed assertion logs through LogError with an ERROR prefix, where Unity logs a
		/// message of type Assert.
		/// </summary>
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + Text(message)); }
		/// <summary>
		/// The drawing calls do nothing, where Unity draws the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	// Kept in PlayerPrefs.json under the data folder: loaded on first use, written on Save and on quit.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values are kept in a JSON file under the host's data folder, not in the platform store
		/// Unity uses.
		/// </summary>
		static Dictionary<string, object> s_Values;
		static string FilePath { get { return Path.Combine(HostEnvironment.DataPath, "PlayerPrefs.json"); } }
		internal static void Reset() { s_Values = null; }
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
					{
						JObject o = JObject.Parse(File.ReadAllText(FilePath));
						foreach (JProperty p in o.Properties())
						{
							JToken v = p.Value;
							if (v.Type == JTokenType.Integer) s_Values[p.Name] = (int)v;
							else if (v.Type == JTokenType.Float) s_Values[p.Name] = (float)v;
							else s_Values[p.Name] = (string)v;
						}
					}
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
				return s_Values;
			}
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void Save()
		{
			if (s_Values == null) return;
			StringWriter sw = new StringWriter();
			using (JsonTextWriter w = new JsonTextWriter(sw))
			{
				w.Formatting = Formatting.Indented;
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> kv in s_Values)
				{
					w.WritePropertyName(kv.Key);
					if (kv.Value is int) w.WriteValue((int)kv.Value);
					else if (kv.Value is float)
					{
						// written with a decimal point so that it reads back as a float
						float f = (float)kv.Value;
						string t = float.IsFinite(f) ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : "0";
						if (t.IndexOf('.') < 0 && t.IndexOf('E') < 0) t += ".0";
						w.WriteRawValue(t);
					}
					else w.WriteValue((string)kv.Value);
				}
				w.WriteEndObject();
			}
			Directory.CreateDirectory(HostEnvironment.DataPath);
			File.WriteAllText(FilePath, sw.ToString());
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static void Reset() { internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		public static string persistentDataPath { get { return HostEnvironment.DataPath; } }
		public static string temporaryCachePath { get { return Path.Combine(HostEnvironment.DataPath, "Cache"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// This is fixed here, where Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isFocused { get { return true; } }
		// Settable by the host and tests (Unity's is read-only).
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.example.game"; } }
		public static string productName { get { return "Game"; } }
		public static string companyName { get { return "Company"; } }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }
		/// <summary>
		/// This only prints the URL, where Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>
		/// The exit code is ignored, and the call only raises the engine's quit flag.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }
	}

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 720 by 1280 whatever the host, where Unity reports the real
		/// screen.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		/// <summary>
		/// This does nothing, so width and height keep their fixed values, where Unity changes the
		/// resolution.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless Phone"; } }
		public static string deviceName { get { return "headless"; } }
		public static string operatingSystem { get { return "Android OS 10 (headless)"; } }
		public static string deviceUniqueIdentifier { get { return "device-" + HostEnvironment.PlayerName; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "none"; } }
	}

	public static class Random
	{
		static System.Random s_Rng;
		/// <summary>
		/// The generator is seeded from the host's seed, and a given seed yields System.Random's
		/// sequence, not Unity's.
		/// </summary>
		static System.Random Rng { get { return s_Rng ?? (s_Rng = new System.Random(HostEnvironment.Seed)); } }
		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
		public static float value { get { return (float)Rng.NextDouble(); } }
		// int: max exclusive; float: max inclusive, as Unity.
		public static int Range(int min, int max) { return max > min ? Rng.Next(min, max) : (max < min ? Rng.Next(max + 1, min + 1) : min); }
		public static float Range(float min, float max) { return min + (float)Rng.NextDouble() * (max - min); }
		public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 onUnitSphere { get { float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); } }
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}

	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// This derives from Attribute directly, where Unity's RangeAttribute is a PropertyAttribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
