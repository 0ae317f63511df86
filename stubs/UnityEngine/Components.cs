// Stand-in for Unity's assets and device components (Camera, Animation, Animator, AudioSource, ParticleSystem, Renderer,
// textures, materials, colliders, physics): they keep the state the code sets and draw or sound nothing (headless engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---------------- assets ----------------
	public class TextAsset : Object
	{
		internal string m_Text;
		internal byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text; }
		public string text { get { return m_Text ?? (m_Bytes == null ? "" : System.Text.Encoding.UTF8.GetString(m_Bytes)); } }
		public byte[] bytes { get { return m_Bytes ?? System.Text.Encoding.UTF8.GetBytes(m_Text ?? ""); } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public TextureFormat format { get; private set; }
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width; this.height = height; this.format = format; m_Name = "";
		}
		static Texture2D s_White;
		/// <summary>
		/// Pixels of this shared texture read as Color.clear, since pixel memory starts at default
		/// values, unlike Unity, whose whiteTexture is white.
		/// </summary>
		public static Texture2D whiteTexture { get { return s_White ?? (s_White = new Texture2D(4, 4)); } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }
		Color[] Pixels { get { return m_Pixels ?? (m_Pixels = new Color[Math.Max(1, width * height)]); } }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) { return (x >= 0 && y >= 0 && x < width && y < height) ? Pixels[y * width + x] : Color.clear; }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Both ReadPixels overloads do nothing in this stub, so pixels stay unchanged, unlike
		/// Unity, which copies from the active render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int w, int h) { width = w; height = h; m_Pixels = null; return true; }
		/// <summary>
		/// Returns the same short fixed byte array whatever the pixels are, unlike Unity, which
		/// encodes the texture's contents. EncodeToJPG does likewise.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }; }
		public byte[] EncodeToJPG() { return new byte[] { 255, 216, 255 }; }
		/// <summary>
		/// Returns true for any non-null data and leaves size and pixels unchanged, unlike Unity,
		/// which decodes the image and resizes the texture to it.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTexture() : this(256, 256, 0) { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; m_Name = ""; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
		public void DiscardContents() { }
		public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public float pixelsPerUnit { get; set; } = 100f;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { Sprite s = new Sprite(); s.texture = texture; s.rect = rect; s.m_Name = texture == null ? "" : texture.name; return s; }
	}

	public class Font : Object
	{
		public Material material { get; set; }
		public bool dynamic { get { return true; } }
		public int fontSize { get; set; } = 16;
		public Font() { }
		public Font(string name) { m_Name = name; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader carrying the given name, even for names no shader has,
		/// unlike Unity, which returns null when the shader is not found.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.m_Name = name; return s; }
		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material() { m_Name = ""; }
		public Material(Shader shader) { this.shader = shader; m_Name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; m_Name = source.m_Name; foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public int renderQueue { get; set; } = 3000;
		T Get<T>(string n, T d) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : d; }
		public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
		public void SetFloat(string n, float v) { m_Props[n] = v; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetInt(string n, int v) { m_Props[n] = v; }
		public int GetInt(string n) { return Get(n, 0); }
		public void SetColor(string n, Color v) { m_Props[n] = v; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetTexture(string n, Texture v) { m_Props[n] = v; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		/// <summary>
		/// Frequency and channel count are fixed here, and samples follows from length at that
		/// fixed rate, unlike Unity, which reports the loaded clip's real values.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int samples { get { return (int)(length * 44100); } }
		public int channels { get { return 2; } }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		// The child paths (space-separated) whose m_IsActive curves the clip turns on, as the scene's clip held them.
		public string activates;
	}

	// ---------------- graphics ----------------
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public int eventMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public bool allowHDR, allowMSAA;

		/// <summary>
		/// Takes the first enabled camera tagged MainCamera and otherwise falls back to the first
		/// enabled camera of any tag, unlike Unity, which returns null when no enabled camera is
		/// tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Engine.FindObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		/// <summary>
		/// Always returns the main camera here, unlike Unity, where current is the camera that is
		/// rendering at that moment.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : pixelWidth / pixelHeight; } }
		public void Render() { }

		// A plain orthographic mapping: the viewport (0..1) spans orthographicSize around the camera.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			// Always maps orthographically, ignoring the orthographic flag and fieldOfView, unlike
			// Unity, which uses a perspective projection when orthographic is false. The inverse
			// and screen conversions below follow the same mapping.
			Vector3 local = new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = orthographicSize == 0 ? 1f : orthographicSize;
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward); }
		public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), transform.forward); }
	}

	public class Renderer : Component
	{
		Material m_Material;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// material and sharedMaterial are one object in this stub, so a change through either
		/// reaches both, unlike Unity, where reading material gives the renderer its own copy.
		/// </summary>
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		/// <summary>
		/// Only one material is kept: the getter returns a one-element array, and the setter keeps
		/// the first element and drops the rest.
		/// </summary>
		public Material[] materials { get { return new Material[] { material }; } set { m_Material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}

	public static class GUI
	{
		/// <summary>
		/// Always returns false, so code that acts on a click never runs in this stub, unlike
		/// Unity, which returns true on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static Color color { get; set; } = Color.white;
	}

	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly Dictionary<string, int> s_Custom = new Dictionary<string, int>();
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { LayerMask m; m.value = v; return m; }
		// Built-in layers keep Unity's numbers; any other name gets a stable number from 8 up.
		public static int NameToLayer(string name)
		{
			int i = Array.IndexOf(s_Builtin, name);
			if (i >= 0 && name.Length > 0) return i;
			if (string.IsNullOrEmpty(name)) return -1;
			int n;
			// An unknown non-empty name gets a new number, from 8 upward and capped at 31, unlike
			// Unity, which returns -1 for layer names that are not defined.
			if (!s_Custom.TryGetValue(name, out n)) { n = Math.Min(31, 8 + s_Custom.Count); s_Custom[name] = n; }
			return n;
		}
		public static string LayerToName(int layer)
		{
			if (layer >= 0 && layer < s_Builtin.Length) return s_Builtin[layer];
			foreach (KeyValuePair<string, int> kv in s_Custom) if (kv.Value == layer) return kv.Key;
			return "";
		}
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	// ---------------- animation ----------------
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time, weight = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip == null ? 1f : clip.length; } }
		public float normalizedTime { get { return length == 0 ? 1f : time / length; } set { time = value * length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool animatePhysics;
		readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
		string m_Playing;
		double m_Until;

		public bool isPlaying { get { return m_Playing != null && (wrapMode == WrapMode.Loop || Time.s_Time < m_Until); } }
		public bool IsPlaying(string name) { return isPlaying && m_Playing == name; }
		public bool Play() { return Play(clip != null ? clip.name ?? "" : ""); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>
		/// Returns true even when no clip of that name exists, falling back to the default clip,
		/// unlike Unity, which returns false when the animation cannot be played.
		/// </summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationClip c;
			if (animation == null || !m_Clips.TryGetValue(animation, out c)) c = clip;
			m_Playing = animation ?? "";
			m_Until = Time.s_Time + (c == null ? 1f : c.length);
			if (c != null && c.activates != null)
				foreach (string p in c.activates.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) { Transform t = transform.Find(p); if (t != null) t.gameObject.SetActive(true); }
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }
		public void Stop() { m_Playing = null; }
		public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
		public void Rewind() { if (m_Playing != null) Play(m_Playing); }
		public void Rewind(string name) { if (m_Playing == name) Play(name); }
		public void Sample() { }
		public void AddClip(AnimationClip clip, string newName) { m_Clips[newName] = clip; }
		public void RemoveClip(string clipName) { m_Clips.Remove(clipName); }
		public AnimationClip GetClip(string name) { AnimationClip c; return m_Clips.TryGetValue(name, out c) ? c : null; }
		public int GetClipCount() { return m_Clips.Count; }
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = new AnimationState();
				s.name = name; s.clip = GetClip(name) ?? clip; s.enabled = IsPlaying(name);
				if (s.enabled) s.time = (float)(s.length - (m_Until - Time.s_Time));
				return s;
			}
		}
		public IEnumerator GetEnumerator()
		{
			List<AnimationState> l = new List<AnimationState>();
			foreach (string n in m_Clips.Keys) l.Add(this[n]);
			return l.GetEnumerator();
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_Length, m_Normalized;
		public float length { get { return m_Length; } }
		public float normalizedTime { get { return m_Normalized; } }
		public int shortNameHash { get { return m_Hash; } }
		public int fullPathHash { get { return m_Hash; } }
		public bool loop { get { return false; } }
		public float speed { get { return 1f; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
		public bool IsTag(string tag) { return false; }
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
		int m_State;
		double m_StateStart;
		public float speed = 1f;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool isInitialized { get { return true; } }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name ?? "") h = (h ^ c) * 16777619;
				return h;
			}
		}
		T Get<T>(int id) { object v; return m_Params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
		public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Params[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Params[id] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Params[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Params[id] = true; }
		public void ResetTrigger(string name) { m_Params.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Params.Remove(id); }
		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_State = stateNameHash; m_StateStart = Time.s_Time - normalizedTime; }
		public void CrossFade(string stateName, float duration) { Play(stateName); }
		public void Rebind() { m_Params.Clear(); m_State = 0; m_StateStart = Time.s_Time; }
		/// <summary>
		/// Does nothing in this stub, so parameters and state do not advance, unlike Unity, which
		/// evaluates the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo i = new AnimatorStateInfo();
			i.m_Hash = m_State; i.m_Length = 1f; i.m_Normalized = (float)((Time.s_Time - m_StateStart) * speed);
			return i;
		}
		// The stand-in switches states at once, so it is never between two.
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	// ---------------- audio ----------------
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend, panStereo;
		public bool loop, playOnAwake = true, mute, ignoreListenerPause, bypassEffects;
		public int priority = 128;
		bool m_Playing, m_Paused;
		double m_Start, m_PausedAt;

		double Elapsed { get { return (m_Paused ? m_PausedAt : Time.s_Unscaled) - m_Start; } }
		float Length { get { return clip == null ? 0f : clip.length; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Elapsed < Length); } }
		public float time
		{
			get { if (!m_Playing) return 0f; double e = Elapsed; return (float)(loop && Length > 0 ? e % Length : Math.Min(e, Length)); }
			set { m_Start = (m_Paused ? m_PausedAt : Time.s_Unscaled) - value; }
		}
		public int timeSamples { get { return (int)(time * 44100); } set { time = value / 44100f; } }
		public void Play() { m_Playing = true; m_Paused = false; m_Start = Time.s_Unscaled; }
		/// <summary>
		/// The delay argument is ignored and playback starts at once, unlike Unity, which delays
		/// the start by that many samples.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); m_Start += delay; }
		/// <summary>
		/// Both PlayOneShot overloads do nothing in this stub and leave isPlaying and time
		/// untouched, unlike Unity, which plays the clip on top of the source.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.s_Unscaled; } }
		public void UnPause() { if (m_Paused) { m_Paused = false; m_Start += Time.s_Unscaled - m_PausedAt; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	// ---------------- particles ----------------
	public struct MinMaxCurve
	{
		public float constant, constantMin, constantMax;
		public MinMaxCurve(float c) { constant = constantMin = constantMax = c; }
		public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
	}

	public class ParticleSystem : Component
	{
		internal float m_Duration = 1f, m_Lifetime = 1f, m_SimSpeed = 1f;
		internal bool m_Loop;
		bool m_Playing, m_Paused;
		double m_Start;
		float m_SimTime = -1f;

		public struct MainModule
		{
			readonly ParticleSystem m_PS;
			internal MainModule(ParticleSystem ps) { m_PS = ps; }
			public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
			public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
			public MinMaxCurve startLifetime { get { return new MinMaxCurve(m_PS.m_Lifetime); } set { m_PS.m_Lifetime = value.constant; } }
			public float simulationSpeed { get { return m_PS.m_SimSpeed; } set { m_PS.m_SimSpeed = value; } }
			public bool playOnAwake { get; set; }
		}
		public MainModule main { get { return new MainModule(this); } }
		float Elapsed { get { return m_SimTime >= 0 ? m_SimTime : (float)(Time.s_Time - m_Start); } }
		public bool isPlaying { get { return m_Playing && !m_Paused && (m_Loop || Elapsed < m_Duration + m_Lifetime); } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isEmitting { get { return isPlaying; } }
		public float time { get { return Elapsed; } set { m_SimTime = value; } }
		/// <summary>
		/// Reports 1 while playing and 0 otherwise, unlike Unity, which counts the live particles.
		/// </summary>
		public int particleCount { get { return isPlaying ? 1 : 0; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (m_Paused) { m_Paused = false; return; }
			m_Playing = true; m_Start = Time.s_Time; m_SimTime = -1f;
			if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { Simulate(t, true, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
		public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
		// Unity leaves a simulated system paused at the simulated time.
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
			m_SimTime = (restart || m_SimTime < 0 ? 0f : m_SimTime) + t;
			m_Playing = true; m_Paused = true;
		}
	}

	// ---------------- physics ----------------
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public bool usedByEffector;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
		public bool OverlapPoint(Vector2 point) { Bounds b = bounds; Vector3 p = new Vector3(point.x, point.y, b.center.z); return b.Contains(p); }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), float.MaxValue / 4));
			}
		}
	}
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public float gravityScale { get; set; } = 1f;
		public RigidbodyType2D bodyType { get; set; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get { return null; } }
		public Transform transform { get { return null; } }
	}
	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance;
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics
	{
		/// <summary>
		/// No 3D raycast ever hits in this stub; every overload returns false with an empty hit,
		/// and RaycastAll returns an empty array, unlike Unity, which tests scene colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return new RaycastHit[0]; }
	}

	// Trigger overlaps between BoxCollider2D boxes (isTrigger on either side) call OnTriggerEnter2D/OnTriggerExit2D.
	public static class Physics2D
	{
		static readonly HashSet<long> s_Overlaps = new HashSet<long>();
		static readonly Dictionary<long, Collider2D[]> s_Pairs = new Dictionary<long, Collider2D[]>();
		internal static void Reset() { s_Overlaps.Clear(); s_Pairs.Clear(); }
		public static bool queriesHitTriggers { get; set; } = true;

		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (Object o in Engine.FindObjects(typeof(Collider2D), false)) { Collider2D c = (Collider2D)o; if (c.enabled && c.OverlapPoint(point)) return c; }
			return null;
		}
		/// <summary>
		/// Tests only the origin point, ignoring direction, distance and layer mask, unlike Unity,
		/// which casts along the direction.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { RaycastHit2D h = new RaycastHit2D(); h.collider = OverlapPoint(origin); h.point = origin; return h; }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return Raycast(origin, direction); }

		/// <summary>
		/// Only enabled BoxCollider2D pairs with a trigger on at least one side are checked, and no
		/// Rigidbody2D is needed, unlike Unity, where other 2D collider shapes also raise trigger
		/// messages and a rigidbody on one side is required.
		/// </summary>
		internal static void Run(List<MonoBehaviour> behaviours)
		{
			bool any = s_Pairs.Count > 0;
			if (!any)
				foreach (MonoBehaviour b in behaviours)
					if (!b.m_Destroyed && (Engine.HasMessage(b, "OnTriggerEnter2D") || Engine.HasMessage(b, "OnTriggerExit2D"))) { any = true; break; }
			if (!any) return;
			List<BoxCollider2D> cols = new List<BoxCollider2D>();
			foreach (Object o in Engine.FindObjects(typeof(BoxCollider2D), false)) if (((BoxCollider2D)o).enabled) cols.Add((BoxCollider2D)o);
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < cols.Count; i++)
			{
				Bounds bi = cols[i].bounds;
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
					if (!bi.Intersects(cols[j].bounds)) continue;
					int a = cols[i].GetInstanceID(), b = cols[j].GetInstanceID();
					long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
					now.Add(key);
					if (!s_Overlaps.Contains(key))
					{
						s_Pairs[key] = new Collider2D[] { cols[i], cols[j] };
						Send(cols[i], cols[j], "OnTriggerEnter2D");
					}
				}
			}
			foreach (long key in new List<long>(s_Overlaps))
			{
				if (now.Contains(key)) continue;
				Collider2D[] p = s_Pairs[key];
				s_Pairs.Remove(key);
				Send(p[0], p[1], "OnTriggerExit2D");
			}
			s_Overlaps.Clear();
			s_Overlaps.UnionWith(now);
		}
		static void Send(Collider2D a, Collider2D b, string msg)
		{
			if (a) Engine.SendMessage(a.gameObject, msg, b, true, SendMessageOptions.DontRequireReceiver);
			if (b) Engine.SendMessage(b.gameObject, msg, a, true, SendMessageOptions.DontRequireReceiver);
		}
	}
}
