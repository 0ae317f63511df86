// Stand-in for Unity's player loop: the host's settings (HostEnvironment) and the engine core that runs frames,
// messages, coroutines, invokes, activation, destruction and instantiation (headless engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// The host's settings and hooks (not a Unity API).
	public static class HostEnvironment
	{
		public static string PlayerName = "player1";
		public static int Seed;
		static string s_DataPath;
		static string s_ResourcesPath;
		public static string DataPath
		{
			get { return s_DataPath ?? (s_DataPath = System.IO.Path.GetFullPath("UserData")); }
			set { s_DataPath = value; }
		}
		public static string ResourcesPath
		{
			get { return s_ResourcesPath ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { s_ResourcesPath = value; }
		}
		public static event Action Tick;
		public static void RunLater(Action action, int frames = 1) { Engine.RunLater(action, frames); }
		public static int FrameCount { get { return Engine.Frame; } }
		internal static void RaiseTick() { Action t = Tick; if (t != null) t(); }
	}

	// The engine core the host drives. Public for the host program and tests.
	public static class Engine
	{
		public static int Frame;
		public static int ExceptionCount;
		public static bool QuitRequested;
		public static string ScenesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Scenes");
		public static event Action Resetting;   // raised by Reset so that other stand-ins can drop their state

		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<double, Object>> s_Destroys = new List<KeyValuePair<double, Object>>();
		static readonly List<KeyValuePair<int, Action>> s_Later = new List<KeyValuePair<int, Action>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly HashSet<string> s_ReportedStacks = new HashSet<string>();
		static readonly Assembly s_StubAssembly = typeof(Engine).Assembly;
		static bool s_InEndOfFrame;

		class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		public static void Reset()
		{
			// objects of an earlier run are destroyed, so that references kept in statics compare == null (and those made on the way too)
			for (int i = 0; i < 5 && s_Roots.Count > 0; i++) foreach (GameObject r in s_Roots.ToArray()) Safe(() => DestroyNow(r));
			Frame = 0; ExceptionCount = 0; QuitRequested = false;
			s_Roots.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_Destroys.Clear(); s_Later.Clear(); s_ReportedStacks.Clear();
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Resources.Reset(); UnityEngine.SceneManagement.SceneManager.Reset(); Random.InitState(HostEnvironment.Seed);
			Application.Reset(); Physics2D.Reset(); Social.Reset();
			if (Resetting != null) Resetting();
		}

		// ---------------- errors ----------------
		public static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			ExceptionCount++;
			Console.WriteLine("EXCEPTION: " + e.GetType().FullName + ": " + e.Message);
			// a stack already printed once is not printed again
			string stack = string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" InvokeStub_") && !l.Contains(" UnityEngine.Engine.")));
			if (stack.Length > 0 && s_ReportedStacks.Add(e.GetType().FullName + stack)) Console.WriteLine(stack);
		}
		static void Safe(Action a) { try { a(); } catch (Exception e) { LogException(e); } }

		// ---------------- messages ----------------
		internal static MethodInfo FindMethod(Type type, string name, int maxArgs = 1)
		{
			(Type, string, int) key = (type, name, maxArgs);
			MethodInfo m;
			if (s_Methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= maxArgs && !mi.IsGenericMethodDefinition) { m = mi; break; }
				}
				if (m != null) break;
			}
			s_Methods[key] = m;
			return m;
		}
		internal static bool HasMessage(MonoBehaviour b, string name) { return FindMethod(b.GetType(), name, 1) != null; }
		static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null) return null;
			try { return m.Invoke(b, null); }
			catch (Exception e) { LogException(e); return null; }
		}
		static object ConvertArg(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v)) return v;
			try
			{
				if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, v);
				return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception) { return t.IsValueType ? Activator.CreateInstance(t) : null; }
		}
		public static object CallByName(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 1);
			if (m == null) { Debug.LogError("Method " + name + " not found on " + b.GetType().Name); return null; }
			ParameterInfo[] ps = m.GetParameters();
			try { return m.Invoke(b, ps.Length == 0 ? null : new object[] { ConvertArg(arg, ps[0].ParameterType) }); }
			catch (Exception e) { LogException(e); return null; }
		}
		internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			if (Object.IsNull(go)) return false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.m_Destroyed) continue;
				MethodInfo m = FindMethod(b.GetType(), name, 1);
				if (m == null) continue;
				any = true;
				ParameterInfo[] ps = m.GetParameters();
				try { m.Invoke(b, ps.Length == 0 ? null : new object[] { ConvertArg(value, ps[0].ParameterType) }); }
				catch (Exception e) { LogException(e); }
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}
		public static void Broadcast(string name, object arg)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_Awoken) continue;
				MethodInfo m = FindMethod(b.GetType(), name, 1);
				if (m == null) continue;
				try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
				catch (Exception e) { LogException(e); }
			}
		}

		// ---------------- objects ----------------
		// Marks an object the stand-ins make for what a scene held (NGUITools.CreateUI...) as a placeholder.
		public static void MarkPlaceholder(GameObject go) { if (!Object.IsNull(go)) go.m_Placeholder = true; }
		public static bool IsPlaceholder(GameObject go) { return !Object.IsNull(go) && go.m_Placeholder; }

		internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go); }
		internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }
		public static IList<GameObject> Roots { get { return s_Roots.AsReadOnly(); } }

		// Engine and NGUI types (the Stubs assembly) may be made up on placeholders; the game's own never.
		internal static bool MayMakeUp(Type t)
		{
			return t.Assembly == s_StubAssembly && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t);
		}

		internal static Component AddComponent(GameObject go, Type type, bool noFill)
		{
			if (Object.IsNull(go) || type == null) return null;
			if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.FindComponent(req) == null && !req.IsAbstract) AddComponent(go, req, noFill);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (Exception e) { LogException(e); c = (Component)RuntimeHelpers.GetUninitializedObject(type); }
			c.m_GameObject = go;
			c.m_NoFill = noFill;
			go.m_Components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !go.m_IsAsset)
			{
				s_Behaviours.Add(b);
				if (go.activeInHierarchy) Wake(b);
			}
			return c;
		}

		// Awake (with placeholder fields filled before it), then OnEnable and a queued Start.
		static void Wake(MonoBehaviour b)
		{
			if (b.m_Destroyed) return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				// blank placeholders fill the fields of the game's own components only (not of engine/NGUI ones)
				if (b.m_GameObject.m_Placeholder && !b.m_NoFill && b.GetType().Assembly != s_StubAssembly) Placeholders.FillFields(b);
				Call(b, "Awake");
			}
			if (b.m_Enabled && !b.m_OnEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) Enable(b);
		}
		static void Enable(MonoBehaviour b)
		{
			b.m_OnEnabled = true;
			Call(b, "OnEnable");
			if (!b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; s_StartQueue.Add(b); }
		}
		static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnabled) return;
			b.m_OnEnabled = false;
			Call(b, "OnDisable");
		}
		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.m_Awoken || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled) { if (!b.m_OnEnabled) Enable(b); }
			else Disable(b);
		}

		static void Subtree(GameObject go, List<GameObject> list, bool activeOnly)
		{
			if (activeOnly && !go.m_ActiveSelf) return;
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Subtree(t.m_GameObject, list, activeOnly);
		}
		internal static void Activate(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			Subtree(go, list, true);
			foreach (GameObject g in list)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.m_Destroyed && g.activeInHierarchy) Wake(b);
				}
		}
		internal static void Deactivate(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			Subtree(go, list, true);
			foreach (GameObject g in list)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					StopCoroutines(b, null, null, null);
					Disable(b);
				}
		}

		internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
		{
			if (t.m_Parent == p) return;
			for (Transform q = p; q != null; q = q.m_Parent) if (q == t) return;
			GameObject go = t.m_GameObject;
			bool was = go.activeInHierarchy;
			Vector3 pos = t.position, scale = t.lossyScale;
			Quaternion rot = t.rotation;
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			else s_Roots.Remove(go);
			t.m_Parent = p;
			if (p != null) p.m_Children.Add(t);
			else AddRoot(go);
			if (worldPositionStays)
			{
				t.position = pos; t.rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				t.localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			}
			bool now = go.activeInHierarchy;
			if (was != now) { if (now) Activate(go); else Deactivate(go); }
		}

		// Puts a freshly built tree (template copy, scene list) into the scene and runs Awake/OnEnable.
		internal static void Adopt(params GameObject[] roots)
		{
			foreach (GameObject root in roots)
			{
				List<GameObject> list = new List<GameObject>();
				Subtree(root, list, false);
				foreach (GameObject g in list)
				{
					g.m_IsAsset = false;
					foreach (Component c in g.m_Components) if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
				}
				if (root.m_Transform.m_Parent == null) AddRoot(root);
			}
			foreach (GameObject root in roots) if (root.activeInHierarchy) Activate(root);
		}

		internal static Transform FindChild(Transform t, string path)
		{
			if (path == null) return null;
			Transform cur = t;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur.m_Children) if (c.m_GameObject.m_Name == part && !c.m_Destroyed) { next = c; break; }
				if (next == null && part == "..") next = cur.m_Parent;
				if (next == null)
				{
					if (!cur.m_GameObject.m_Placeholder) return null;
					// A missing child under a placeholder object is made up here instead of giving
					// null. Unity's Transform.Find never creates objects.
					next = Placeholders.MakeChild(cur, part).m_Transform;
				}
				cur = next;
			}
			return cur;
		}

		internal static GameObject FindGameObject(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			bool rootOnly = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject r in s_Roots.ToArray())
			{
				GameObject g = FindPath(r, parts, rootOnly);
				if (g != null) return g;
			}
			return null;
		}
		static GameObject FindPath(GameObject g, string[] parts, bool rootOnly)
		{
			if (!g.m_ActiveSelf || g.m_Destroyed) return null;
			if (g.m_Name == parts[0])
			{
				Transform cur = g.m_Transform;
				for (int i = 1; i < parts.Length && cur != null; i++)
				{
					Transform next = null;
					foreach (Transform c in cur.m_Children) if (c.m_GameObject.m_Name == parts[i] && !c.m_Destroyed) { next = c; break; }
					// Under a placeholder, a missing path step is made up here, so the search can
					// succeed where Unity's GameObject.Find would return null. Unity never creates
					// objects while searching.
					if (next == null && cur.m_GameObject.m_Placeholder) next = Placeholders.MakeChild(cur, parts[i]).m_Transform;
					cur = (next != null && next.m_GameObject.m_ActiveSelf) ? next : null;
				}
				if (cur != null) return cur.m_GameObject;
			}
			if (rootOnly) return null;
			foreach (Transform c in g.m_Transform.m_Children.ToArray())
			{
				GameObject f = FindPath(c.m_GameObject, parts, false);
				if (f != null) return f;
			}
			return null;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject r in s_Roots.ToArray())
			{
				List<Component> l = new List<Component>();
				r.Collect(type, l, true, false, false);
				foreach (Component c in l) found.Add(c);
				if (type == typeof(GameObject)) { List<GameObject> gl = new List<GameObject>(); Subtree(r, gl, true); found.AddRange(gl.Cast<Object>()); }
				if (firstOnly && found.Count > 0) break;
			}
			return found;
		}

		// ---------------- destruction ----------------
		internal static void Destroy(Object obj, float t)
		{
			if (Object.IsNull(obj)) return;
			s_Destroys.Add(new KeyValuePair<double, Object>(t > 0 ? Time.s_Time + t : -1, obj));
		}
		public static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				List<GameObject> list = new List<GameObject>();
				Subtree(go, list, false);
				foreach (GameObject g in list)
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.m_Awoken && !b.m_Destroyed) Call(b, "OnDestroy");
					}
				// children added by those OnDestroy calls go with the tree
				list.Clear(); Subtree(go, list, false);
				foreach (GameObject g in list)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
				}
				Transform t = go.m_Transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				else s_Roots.Remove(go);
			}
			else if (comp != null)
			{
				// Destroying a Transform here destroys its whole GameObject. Unity refuses to
				// destroy a Transform component and logs an error instead.
				if (comp is Transform) { if (comp.m_GameObject != null) DestroyNow(comp.m_GameObject); return; }
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					if (b.m_GameObject.activeInHierarchy) { StopCoroutines(b, null, null, null); Disable(b); }
					if (b.m_Awoken) Call(b, "OnDestroy");
				}
				comp.m_Destroyed = true;
				if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}
		static void DestroyDue(bool all)
		{
			for (int i = 0; i < s_Destroys.Count; i++)
			{
				KeyValuePair<double, Object> d = s_Destroys[i];
				if (all || d.Key < 0 || d.Key <= Time.s_Time) { s_Destroys.RemoveAt(i--); DestroyNow(d.Value); }
			}
		}
		internal static void DestroyScene()
		{
			DestroyDue(true);
			foreach (GameObject r in s_Roots.ToArray()) if (!r.m_DontDestroy) DestroyNow(r);
		}

		// ---------------- instantiate ----------------
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).m_GameObject;
			if ((object)srcGo == null)
			{
				// A plain object, one with no GameObject, is copied member by member. Its
				// reference-type fields, such as lists and arrays, therefore stay shared with the
				// original. Unity's Instantiate copies the object's serialized data instead.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcGo, map);
			foreach (KeyValuePair<object, object> kv in map.ToArray())
				if (kv.Key is Component && !(kv.Key is Transform)) Cloner.CopyFields((Component)kv.Key, (Component)kv.Value, map);
			root.m_Name = srcGo.m_Name + "(Clone)";
			Transform rt = root.m_Transform;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
				if (worldStays && !pos.HasValue)
				{
					Transform st = srcGo.m_Transform;
					rt.position = st.position; rt.rotation = st.rotation;
				}
			}
			if (pos.HasValue) rt.position = pos.Value;
			if (rot.HasValue) rt.rotation = rot.Value;
			if (parent == null || !parent.m_GameObject.m_IsAsset) Adopt(root);
			return map[original] as Object ?? root;
		}
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.m_Name, true);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.layer = src.layer; dst.tag = src.tag;
			dst.m_Placeholder = src.m_Placeholder;
			map[src] = dst;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
			map[st] = dt;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component d;
				try { d = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (Exception) { d = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
				d.m_GameObject = dst;
				d.m_NoFill = c.m_NoFill;
				if (c is Behaviour) ((Behaviour)d).m_Enabled = ((Behaviour)c).m_Enabled;
				dst.m_Components.Add(d);
				map[c] = d;
			}
			foreach (Transform ch in st.m_Children)
			{
				if (ch.m_Destroyed) continue;
				GameObject cd = CloneTree(ch.m_GameObject, map);
				cd.m_Transform.m_Parent = dt;
				dt.m_Children.Add(cd.m_Transform);
			}
			return dst;
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner; co.root = routine; co.methodName = methodName;
			co.stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.owner != (object)owner || co.done) continue;
				if (handle != null && co != handle) continue;
				if (routine != null && co.root != routine) continue;
				if (methodName != null && co.methodName != methodName) continue;
				co.done = true;
			}
		}
		static void Step(Coroutine co)
		{
			co.waitKind = 0;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				co.yieldFrame = Frame;
				co.yieldEof = s_InEndOfFrame;
				co.wait = y;
				if (y is WaitForSecondsRealtime) { co.waitKind = 2; co.until = Time.s_Unscaled + ((WaitForSecondsRealtime)y).m_Seconds; return; }
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) { co.waitKind = 1; co.until = Time.s_Time + ((WaitForSeconds)y).m_Seconds; }
				else if (y is WaitForEndOfFrame) co.waitKind = 3;
				else if (y is Coroutine) co.waitKind = 4;
				else if (y is AsyncOperation) co.waitKind = 5;
				return;
			}
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.waitKind == 3) return endOfFrame && (co.yieldFrame < Frame || !co.yieldEof);
			if (endOfFrame || co.yieldFrame >= Frame) return false;
			switch (co.waitKind)
			{
				case 1: return Time.s_Time >= co.until - 1e-6;
				case 2: return Time.s_Unscaled >= co.until - 1e-6;
				case 4: return ((Coroutine)co.wait).done;
				case 5: return ((AsyncOperation)co.wait).isDone;
				default: return true;
			}
		}
		static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.done) continue;
				MonoBehaviour o = co.owner;
				if (o.m_Destroyed || !o.m_GameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
			s_Coroutines.RemoveAll(c => c.done);
			s_InEndOfFrame = false;
		}

		// ---------------- invokes ----------------
		internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = b; e.method = method; e.at = Time.s_Time + Math.Max(0f, time); e.repeat = repeat;
			s_Invokes.Add(e);
		}
		internal static void CancelInvoke(MonoBehaviour b, string method) { s_Invokes.RemoveAll(e => e.owner == (object)b && (method == null || e.method == method)); }
		internal static bool IsInvoking(MonoBehaviour b, string method) { return s_Invokes.Exists(e => e.owner == (object)b && (method == null || e.method == method)); }
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.OrderBy(x => x.at).ToArray())
			{
				if (!s_Invokes.Contains(e)) continue;
				if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (e.at > Time.s_Time + 1e-6) continue;
				if (e.repeat > 0) e.at += e.repeat; else s_Invokes.Remove(e);
				// CallByName also accepts a method with one parameter and passes that parameter's
				// default value. Unity's Invoke only calls methods that take no parameters.
				CallByName(e.owner, e.method, null);
			}
		}

		internal static void RunLater(Action action, int frames)
		{
			s_Later.Add(new KeyValuePair<int, Action>(Frame + Math.Max(1, frames), action));
		}

		// ---------------- the frame ----------------
		static bool Live(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.m_GameObject.activeInHierarchy; }
		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] q = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour b in q)
				{
					b.m_StartQueued = false;
					if (b.m_Started || !Live(b)) continue;
					b.m_Started = true;
					IEnumerator e = Call(b, "Start") as IEnumerator;
					if (e != null) StartCoroutine(b, e, "Start");
				}
			}
		}
		static void RunPhase(string name)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Started || !Live(b)) continue;
				if (FindMethod(b.GetType(), name, 0) != null) Call(b, name);
			}
		}

		public static void Step()
		{
			Frame++;
			Time.Advance();
			for (int i = 0; i < s_Later.Count; i++)
			{
				if (s_Later[i].Key > Frame) continue;
				Action a = s_Later[i].Value;
				s_Later.RemoveAt(i--);
				Safe(a);
			}
			UnityEngine.SceneManagement.SceneManager.UpdateAsync();
			RunStarts();
			RunPhase("Update");
			RunInvokes();
			RunCoroutines(false);
			Safe(HostEnvironment.RaiseTick);
			// Here 2D physics runs once per frame after Update, invokes and the ordinary
			// coroutines. In Unity, the fixed-step physics and FixedUpdate come before Update.
			Physics2D.Run(s_Behaviours);
			RunPhase("LateUpdate");
			RunCoroutines(true);
			DestroyDue(false);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			UnityEngine.SceneManagement.SceneManager.EndOfFrame();
			Input.EndFrame();
		}

		public static void Quit()
		{
			// A phone app loses focus before it is closed.
			Broadcast("OnApplicationFocus", false);
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}
}
