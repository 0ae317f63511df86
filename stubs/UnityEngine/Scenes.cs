// Stand-in for Unity's Resources and SceneManager: text assets and prefab lists read from the copied Resources folder,
// blank placeholders for missing art, scenes built from the host's scene lists (headless engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExt = { ".json", ".txt", ".bytes", ".csv", ".xml" };
		internal static void Reset() { s_Cache.Clear(); }

		static string FileOf(string path, string[] exts)
		{
			string b = Path.Combine(HostEnvironment.ResourcesPath, path);
			foreach (string e in exts) if (File.Exists(b + e)) return b + e;
			return null;
		}
		static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			string key = type.FullName + "|" + path;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && o) return o;
			o = Make(path, type);
			if (o != null) s_Cache[key] = o;
			return o;
		}
		static Object Make(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string f = FileOf(path, s_TextExt);
				if (f != null) { TextAsset t = new TextAsset(); t.m_Bytes = File.ReadAllBytes(f); t.m_Text = ReadText(t.m_Bytes); t.m_Name = LastSegment(path); return t; }
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				string f = FileOf(path, new string[] { ".prefab" });
				if (f == null) return null;
				string dummy;
				return Placeholders.Build(File.ReadAllText(f), f, LastSegment(path), out dummy)[0];
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Load(path, typeof(GameObject)) as GameObject;
				// With no prefab file, a blank placeholder object is made to hold the component,
				// where Unity returns null when the path holds no asset.
				if (go == null) { go = new GameObject(LastSegment(path), true); go.m_Placeholder = true; }
				return type.IsAbstract ? go.FindComponent(type) : go.GetComponent(type);
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract) return null;
			Object a;
			// Any other non-abstract type gives a new blank object named after the path even
			// though no file backs it, where Unity returns null when nothing is at the path.
			try { a = (Object)Activator.CreateInstance(type, true); } catch (Exception) { return null; }
			a.m_Name = LastSegment(path);
			return a;
		}
		static string ReadText(byte[] b)
		{
			int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return System.Text.Encoding.UTF8.GetString(b, start, b.Length - start);
		}

		// One asset per file in the folder (any extension), named after the file.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> list = new List<Object>();
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string dir = Path.Combine(HostEnvironment.ResourcesPath, path);
			if (!Directory.Exists(dir)) return list.ToArray();
			SortedSet<string> names = new SortedSet<string>(StringComparer.Ordinal);
			foreach (string f in Directory.GetFiles(dir)) if (!f.EndsWith(".meta")) names.Add(Path.GetFileNameWithoutExtension(f));
			foreach (string n in names)
			{
				Object o = Load(path.Length == 0 ? n : path + "/" + n, type);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			// The asset loads at once and the request is finished before it is returned, where
			// Unity's request completes on a later frame.
			r.m_Asset = Load(path, type);
			r.Finish();
			return r;
		}
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
		/// <summary>
		/// This does nothing, where Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int m_Index;
		internal string m_Name;
		public int buildIndex { get { return m_Index; } }
		public string name { get { return m_Name; } }
		public bool isLoaded { get { return m_Name != null; } }
		public bool IsValid() { return m_Name != null; }
		public GameObject[] GetRootGameObjects() { return new List<GameObject>(Engine.Roots).ToArray(); }
	}

	public static class SceneManager
	{
		static Scene s_Active;
		static int s_Pending = -1;
		static AsyncOperation s_Async;
		static int s_AsyncIndex;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void Reset() { s_Active = new Scene(); s_Pending = -1; s_Async = null; }
		static string FileOf(int index) { return Path.Combine(Engine.ScenesPath, index + ".scene"); }
		public static int sceneCountInBuildSettings
		{
			get { int n = 0; while (File.Exists(FileOf(n))) n++; return n; }
		}
		static int IndexOf(string name)
		{
			for (int i = 0; File.Exists(FileOf(i)); i++)
				foreach (string line in File.ReadAllLines(FileOf(i)))
				{
					string l = line.Trim().TrimStart('#').Trim();
					if (l.StartsWith("name:") && l.Substring(5).Trim() == name) return i;
				}
			int n;
			return int.TryParse(name, out n) ? n : -1;
		}

		public static Scene GetActiveScene() { return s_Active; }
		public static void LoadScene(int sceneBuildIndex) { s_Pending = sceneBuildIndex; }
		/// <summary>
		/// The mode is ignored and the load always acts as Single, where Unity's Additive keeps the
		/// current scene's objects.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { s_Pending = sceneBuildIndex; }
		public static void LoadScene(string sceneName) { Request(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(sceneName); }
		static void Request(string name)
		{
			int i = IndexOf(name);
			if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			else s_Pending = i;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(IndexOf(sceneName), mode); }
		/// <summary>
		/// The mode is ignored here as well.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			s_Async = new AsyncOperation();
			s_AsyncIndex = sceneBuildIndex;
			return s_Async;
		}

		// progress rises to 0.9 over three frames and waits there for allowSceneActivation
		internal static void UpdateAsync()
		{
			if (s_Async != null && !s_Async.isDone) s_Async.m_Progress = Math.Min(0.9f, s_Async.m_Progress + 0.3f);
		}
		internal static void EndOfFrame()
		{
			if (s_Async != null && s_Async.m_Progress >= 0.9f - 1e-4f && s_Async.allowSceneActivation)
			{
				AsyncOperation op = s_Async;
				s_Async = null;
				LoadNow(s_AsyncIndex);
				op.Finish();
			}
			if (s_Pending >= 0)
			{
				int i = s_Pending;
				s_Pending = -1;
				LoadNow(i);
			}
		}

		// Destroys the roots not kept by DontDestroyOnLoad and builds the scene's objects from its list.
		public static void LoadNow(int index)
		{
			string f = FileOf(index);
			if (!File.Exists(f)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded: no " + f); return; }
			Engine.DestroyScene();
			string name;
			List<GameObject> roots = Placeholders.Build(File.ReadAllText(f), f, null, out name);
			s_Active.m_Index = index;
			s_Active.m_Name = name ?? ("Scene" + index);
			Time.s_LevelLoad = Time.s_Time;
			Engine.Adopt(roots.ToArray());
			if (sceneLoaded != null)
			{
				try { sceneLoaded(s_Active, LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
			}
		}
	}
}
