// Stand-in for the game's missing scene and prefab assets: the plain list loader, blank placeholders for unset fields,
// and the field copy that Instantiate does (headless engine stand-in).
//
// List format (prefab files src/Resources/<path>.prefab and scene lists stubs/Player/Scenes/<index>.scene):
//   # a comment                   ignored; blank lines too
//   # name: MainScene             (scene lists) the scene's name
//   TypeA, TypeB                  (prefab) components of the root, an object named after the file's last path segment
//   child/path: TypeC, TypeD      (prefab) components of a child of the root; missing objects on the path are created
//   Root: TypeA, TypeB            (scene) a root object named Root with its components
//   Root/child/path: TypeC        (scene) a child of that root
//   path: TypeC(field=Value; f2=V) the inspector values the asset held, for fields the code never sets itself
//   path: TypeC(field=null)       the asset left this reference unassigned: no blank placeholder fills it
//   path: TypeC(f.g=V; h=@a/b)    a field of a [Serializable] field; a reference to the object a/b under the root
//   path: TypeC(arr=@a @b/c)      an array field: references, space-separated
//   path: UIButton(onClick=@a/b.Method) an event list: the method of a component on the object a/b under the root that
//                                 the asset bound in the inspector (@.Method: on the root); several, space-separated
//   path: inactive                the asset held this object inactive (the word stands in a type list)
// A type is a short or full type name from any loaded assembly (the game's or the stand-ins'); an unknown name is
// skipped with one WARNING line. Every object made here is a placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Placeholders
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly Assembly s_Stubs = typeof(Engine).Assembly;
		static bool s_GameLoaded;
		static readonly HashSet<FieldInfo> s_KeepNull = new HashSet<FieldInfo>();

		internal static Type ResolveType(string name)
		{
			Type t;
			if (s_Types.TryGetValue(name, out t)) return t;
			if (!s_GameLoaded) { s_GameLoaded = true; try { Assembly.Load("Game"); } catch (Exception) { } }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name);
				if (t != null) break;
			}
			if (t == null)
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type x in types)
						if (x != null && typeof(Component).IsAssignableFrom(x) && (x.Name == name || (x.FullName ?? "").Replace('+', '.') == name)) { t = x; break; }
					if (t != null) break;
				}
			s_Types[name] = t;
			return t;
		}

		internal static GameObject MakeChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name, parent.m_GameObject.m_IsAsset);
			go.m_Placeholder = true;
			go.layer = parent.m_GameObject.layer;
			go.m_Transform.m_Parent = parent;
			parent.m_Children.Add(go.m_Transform);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), false);
		}
		static bool IsEngineBase(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

		// A null serialized field of an engine/NGUI type gets a blank child named after it.
		internal static void FillFields(MonoBehaviour b)
		{
			for (Type t = b.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(b) != null || s_KeepNull.Contains(f)) continue;
					Type ft = f.FieldType;
					object value = null;
					if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					else if (ft == typeof(GameObject)) value = Child(b, f.Name).m_GameObject;
					else if (ft == typeof(Transform)) value = Child(b, f.Name);
					else if (Engine.MayMakeUp(ft))
					{
						GameObject c = Child(b, f.Name).m_GameObject;
						value = c.FindComponent(ft) ?? Engine.AddComponent(c, ft, true);
					}
					if (value != null) f.SetValue(b, value);
				}
			}
		}
		static Transform Child(MonoBehaviour b, string name)
		{
			foreach (Transform c in b.transform.m_Children) if (c.m_GameObject.m_Name == name && !c.m_Destroyed) return c;
			return MakeChild(b.transform, name).m_Transform;
		}

		// The inspector values a scene held: "field=Value; field=Value" (enum member names, numbers, strings, bools).
		static void SetFields(Component comp, string values, GameObject top)
		{
			foreach (string pair in values.Split(';'))
			{
				int eq = pair.IndexOf('=');
				if (eq < 0) continue;
				object target = comp;
				string[] names = pair.Substring(0, eq).Trim().Split('.');
				FieldInfo f = null;
				for (int i = 0; target != null; i++)
				{
					f = target.GetType().GetField(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f == null || i == names.Length - 1) break;
					object inner = f.GetValue(target) ?? Activator.CreateInstance(f.FieldType, true);
					f.SetValue(target, inner);
					target = inner;
				}
				string v = pair.Substring(eq + 1).Trim();
				if (f == null) { Debug.LogWarning("unknown field in " + pair); continue; }
				if (v == "null") { s_KeepNull.Add(f); continue; }
				if (v.StartsWith("@"))
				{
					string[] refs = v.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (f.FieldType == typeof(List<EventDelegate>)) { Bind((List<EventDelegate>)f.GetValue(target), refs, top); continue; }
					Type et = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
					Array arr = Array.CreateInstance(et, refs.Length);
					for (int r = 0; r < refs.Length; r++)
					{
						GameObject go = At(top, refs[r].Substring(1));
						arr.SetValue(et == typeof(GameObject) ? go : (object)(go.m_Components.Find(c => et.IsInstanceOfType(c)) ?? Engine.AddComponent(go, et, false)), r);
					}
					f.SetValue(target, f.FieldType.IsArray ? arr : arr.GetValue(0));
					continue;
				}
				f.SetValue(target, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, v) : Convert.ChangeType(v, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		static GameObject At(GameObject top, string path)
		{
			GameObject go = top;
			foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				go = (go.m_Transform.m_Children.Find(c => c.m_GameObject.m_Name == part) ?? MakeChild(go.m_Transform, part).m_Transform).m_GameObject;
			return go;
		}

		// "@a/b.Method": the inspector binding of a button to the public method of a component on a/b.
		static void Bind(List<EventDelegate> list, string[] refs, GameObject top)
		{
			foreach (string r in refs)
			{
				int dot = r.LastIndexOf('.');
				string method = r.Substring(dot + 1);
				Component comp = At(top, r.Substring(1, dot - 1)).m_Components.Find(c => EventDelegate.Bound(c.GetType(), method) != null);
				if (comp == null) Debug.LogWarning("no component with " + r);
				else list.Add(new EventDelegate((MonoBehaviour)comp, method));
			}
		}

		// Builds the objects of a list as templates (not in the scene, no Awake yet).
		internal static List<GameObject> Build(string text, string source, string prefabRoot, out string sceneName)
		{
			sceneName = null;
			List<GameObject> roots = new List<GameObject>();
			GameObject root = null;
			if (prefabRoot != null) { root = new GameObject(prefabRoot, true); root.m_Placeholder = true; roots.Add(root); }
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0) continue;
				if (line.StartsWith("#"))
				{
					string l = line.Substring(1).Trim();
					if (l.StartsWith("name:")) sceneName = l.Substring(5).Trim();
					continue;
				}
				int colon = line.IndexOf(':');
				string path = colon < 0 ? (prefabRoot != null ? "" : line) : line.Substring(0, colon).Trim();
				string types = colon < 0 ? (prefabRoot != null ? line : "") : line.Substring(colon + 1);
				string[] parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				GameObject go = root;
				int first = 0;
				if (prefabRoot == null)
				{
					if (parts.Length == 0) continue;
					go = roots.Find(r => r.m_Name == parts[0]);
					if (go == null) { go = new GameObject(parts[0], true); go.m_Placeholder = true; roots.Add(go); }
					first = 1;
				}
				for (int i = first; i < parts.Length; i++)
				{
					Transform next = null;
					foreach (Transform c in go.m_Transform.m_Children) if (c.m_GameObject.m_Name == parts[i]) { next = c; break; }
					go = next != null ? next.m_GameObject : MakeChild(go.m_Transform, parts[i]);
				}
				foreach (string tn in types.Split(','))
				{
					string name = tn.Trim(), values = null;
					int paren = name.IndexOf('(');
					if (paren > 0) { values = name.Substring(paren + 1).TrimEnd(')'); name = name.Substring(0, paren).Trim(); }
					if (name.Length == 0) continue;
					if (name == "inactive") { go.m_ActiveSelf = false; continue; }
					Type t = ResolveType(name);
					if (t == null) { Debug.LogWarning("unknown type " + name + " in " + source + ", skipped"); continue; }
					Component comp = go.m_Components.Find(c => c.GetType() == t) ?? Engine.AddComponent(go, t, false);
					if (values != null) SetFields(comp, values, prefabRoot != null ? root : roots.Find(r => r.m_Name == parts[0]));
				}
			}
			return roots;
		}
	}

	// Instantiate's field copy: public and [SerializeField] fields of the game's types, every field of the stand-ins' types;
	// references into the copied tree point to the copies, others are kept.
	internal static class Cloner
	{
		static readonly Assembly s_Stubs = typeof(Engine).Assembly;
		static readonly object Skip = new object();

		static bool Copied(FieldInfo f, bool stub)
		{
			if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) && !stub) return false;
			return stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}
		static bool IsEngineBase(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			CopyFields(src, dst, map, 0);
		}
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool stub = t.Assembly == s_Stubs;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Copied(f, stub)) continue;
					object v = CloneValue(f.GetValue(src), map, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}
		static object CloneValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (depth > 6 || v is Delegate) return Skip;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return Skip;
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object e = CloneValue(a.GetValue(i), map, depth + 1); c.SetValue(e == Skip ? null : e, i); }
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) { object e = CloneValue(x, map, depth + 1); c.Add(e == Skip ? null : e); }
				return c;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.Namespace.StartsWithSafe("System"))
			{
				object c;
				try { c = Activator.CreateInstance(t, true); } catch (Exception) { c = RuntimeHelpers.GetUninitializedObject(t); }
				CopyFields(v, c, map, depth + 1);
				return c;
			}
			return Skip;
		}
		static bool StartsWithSafe(this string s, string p) { return s != null && s.StartsWith(p); }
	}
}
