// The host: plays Unity's role for the game (loads scene 0, runs frames, takes commands). Also usable from tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	public static bool Quitting { get; private set; }
	public static int ExceptionCount { get { return Engine.ExceptionCount; } }

	// Resets the engine, sets the host settings and loads scene 0.
	public static void Start(string dataDir, int seed, string player)
	{
		HostEnvironment.DataPath = System.IO.Path.GetFullPath(dataDir ?? "UserData");
		HostEnvironment.Seed = seed;
		HostEnvironment.PlayerName = string.IsNullOrEmpty(player) ? "player1" : player;
		Directory.CreateDirectory(HostEnvironment.DataPath);
		Quitting = false;
		Engine.Reset();
		SceneManager.LoadNow(0);
	}

	// Runs one command and returns what it printed.
	public static string Run(string command)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { Execute(command); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Quitting; i++)
		{
			try { Engine.Step(); }
			catch (Exception e) { Engine.LogException(e); }
			if (Engine.QuitRequested) Quit();
		}
	}
	/// <summary>
	/// Time is counted in frames at a fixed 30 per second, not in real time as a Unity player runs.
	/// 1 s gives Ceiling(30 − 0.0001) = 30 frames, and 0.05 s gives Ceiling(1.4999) = 2. The small
	/// subtraction keeps a product a hair above a whole number from costing an extra frame.
	/// </summary>
	public static void Seconds(float s) { Frames((int)Math.Ceiling(s * 30f - 1e-4f)); }

	// OnApplicationFocus(false) and OnApplicationQuit to all, PlayerPrefs saved, the exception count printed.
	public static void Quit()
	{
		if (Quitting) return;
		Quitting = true;
		Engine.Quit();
		Console.WriteLine("exceptions: " + Engine.ExceptionCount);
	}

	// ---------------- commands ----------------
	public static void Execute(string line)
	{
		line = (line ?? "").Trim();
		if (line.Length == 0 || line.StartsWith("#") || Quitting) return;
		Console.WriteLine("> " + line);
		try { Command(line); }
		catch (Exception e) { Engine.LogException(e); }
	}

	static void Command(string line)
	{
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		GameObject go;
		switch (cmd)
		{
			case "wait": Seconds(ParseFloat(rest)); break;
			case "frames": Frames((int)ParseFloat(rest)); break;
			case "tree":
				if (rest.Length == 0) { foreach (GameObject r in Engine.Roots) Tree(r, 0); }
				else if ((go = Find(rest)) != null)
				{
					if (go.activeInHierarchy) Tree(go, 0);
					else Console.WriteLine(Path(go) + " is not active");
				}
				break;
			case "click":
				if ((go = Find(rest)) == null) break;
				if (!go.activeInHierarchy) { Console.WriteLine("click: " + Path(go) + " is not active"); break; }
				// The messages go straight to this object, without the hit test NGUI's UICamera
				// makes, so something covering it on screen does not block the click. One frame
				// runs after all three.
				go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				Frames(1);
				break;
			case "type":
			{
				string text;
				if ((go = FindPrefix(rest, out text)) == null) break;
				Component input = ComponentNamed(go, "UIInput");
				if (input == null) { Console.WriteLine("type: no UIInput on " + Path(go)); break; }
				// The whole text is set in one step and Submit is called by reflection, rather
				// than fed key by key as a device keyboard feeds NGUI's UIInput.
				PropertyInfo p = input.GetType().GetProperty("value");
				if (p != null) p.SetValue(input, text);
				MethodInfo m = input.GetType().GetMethod("Submit", Type.EmptyTypes);
				if (m != null)
				{
					try { m.Invoke(input, null); } catch (TargetInvocationException e) { Engine.LogException(e.InnerException ?? e); }
				}
				Frames(1);
				break;
			}
			case "key":
				KeyCode k;
				if (!Enum.TryParse(rest, true, out k)) { Console.WriteLine("key: unknown key " + rest); break; }
				Input.PressKey(k);
				Frames(1);
				break;
			case "focus":
			case "pause":
				// OnApplicationFocus(bool) / OnApplicationPause(bool) to every script, as the phone sends them
				Engine.Broadcast(cmd == "focus" ? "OnApplicationFocus" : "OnApplicationPause", rest.Trim().ToLowerInvariant() != "false");
				Frames(1);
				break;
			case "get":
			{
				// get ID|PATH Type.member[.member...]: prints a value of one of the object's components
				string chain;
				if ((go = FindPrefix(rest, out chain)) == null) break;
				string[] names = chain.Split('.');
				object v = ComponentNamed(go, names[0]);
				for (int i = 1; i < names.Length && v != null; i++)
				{
					const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
					FieldInfo f = v.GetType().GetField(names[i], all);
					PropertyInfo p = f == null ? v.GetType().GetProperty(names[i], all) : null;
					if (f == null && p == null) { Console.WriteLine("get: no member " + names[i]); v = null; break; }
					v = f != null ? f.GetValue(v) : p.GetValue(v);
				}
				Console.WriteLine(chain + " = " + Show(v));
				break;
			}
			case "quit": Quit(); break;
			default: Console.WriteLine("unknown command: " + cmd); break;
		}
	}

	static float ParseFloat(string s)
	{
		float f;
		if (!float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) Console.WriteLine("not a number: " + s);
		return f;
	}

	// ---------------- finding objects (the host never makes objects up) ----------------
	static void All(GameObject g, List<GameObject> list)
	{
		list.Add(g);
		for (int i = 0; i < g.transform.childCount; i++) All(g.transform.GetChild(i).gameObject, list);
	}
	static List<GameObject> AllObjects()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject r in Engine.Roots) All(r, list);
		return list;
	}
	public static string Path(GameObject g)
	{
		string p = g.name;
		for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	// An id, a full path from a root, or a unique name (or unique path ending); null when none.
	public static GameObject Find(string target) { return Find(target, true); }
	static GameObject Find(string target, bool report)
	{
		target = (target ?? "").Trim();
		List<GameObject> all = AllObjects();
		int id;
		if (int.TryParse(target.TrimStart('#'), out id))
			foreach (GameObject g in all) if (g.GetInstanceID() == id) return g;
		List<GameObject> hits = all.FindAll(g => Path(g) == target);
		if (hits.Count == 0) hits = all.FindAll(g => g.name == target || Path(g).EndsWith("/" + target));
		if (hits.Count > 1)
		{
			List<GameObject> active = hits.FindAll(g => g.activeInHierarchy);
			if (active.Count > 0) hits = active;
		}
		if (hits.Count == 1) return hits[0];
		if (report) Console.WriteLine(hits.Count == 0 ? "not found: " + target : "ambiguous: " + hits.Count + " objects match " + target + " (use an id)");
		return null;
	}
	// The longest leading words that name an object; the rest goes to 'rest'.
	static GameObject FindPrefix(string text, out string rest)
	{
		string[] words = text.Split(' ');
		for (int n = words.Length; n >= 1; n--)
		{
			GameObject g = Find(string.Join(" ", words, 0, n), false);
			if (g != null) { rest = string.Join(" ", words, n, words.Length - n); return g; }
		}
		rest = "";
		Console.WriteLine("not found: " + text);
		return null;
	}

	// A component as its object's id, a collection as [a, b, ...]
	static string Show(object v)
	{
		if (v is Component) return "#" + ((Component)v).gameObject.GetInstanceID();
		if (!(v is System.Collections.IEnumerable) || v is string) return v == null ? "null" : v.ToString();
		List<string> items = new List<string>();
		foreach (object o in (System.Collections.IEnumerable)v) items.Add(Show(o));
		return "[" + string.Join(", ", items) + "]";
	}

	static Component ComponentNamed(GameObject go, string typeName)
	{
		foreach (Component c in go.GetComponents<Component>())
			for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return c;
		return null;
	}
	static string Prop(Component c, string name)
	{
		PropertyInfo p = c.GetType().GetProperty(name);
		object v = p == null ? null : p.GetValue(c);
		return v == null ? "" : v.ToString().Replace("\n", "\\n");
	}

	// Active objects, each with its id, name, components and a label's text, a sprite's name or an input's value.
	static void Tree(GameObject g, int depth)
	{
		if (!g.activeInHierarchy) return;
		StringBuilder sb = new StringBuilder();
		sb.Append(' ', depth * 2).Append('#').Append(g.GetInstanceID()).Append(' ').Append(g.name);
		List<string> names = new List<string>();
		string extra = "";
		foreach (Component c in g.GetComponents<Component>())
		{
			if (c is Transform) continue;
			string n = c.GetType().Name;
			names.Add(c is Behaviour && !((Behaviour)c).enabled ? n + "(off)" : n);
			if (n == "UILabel") extra += " text=\"" + Prop(c, "text") + "\"";
			else if (n == "UISprite") extra += " sprite=\"" + Prop(c, "spriteName") + "\"";
			else if (n == "UIInput") extra += " value=\"" + Prop(c, "value") + "\"";
		}
		if (names.Count > 0) sb.Append(" [").Append(string.Join(", ", names)).Append(']');
		Console.WriteLine(sb.Append(extra).ToString());
		for (int i = 0; i < g.transform.childCount; i++) Tree(g.transform.GetChild(i).gameObject, depth + 1);
	}
}
