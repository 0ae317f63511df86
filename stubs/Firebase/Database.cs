// Stand-in for the Firebase Realtime Database (Firebase.Database): a JSON tree kept in <data folder>/FirebaseDatabase.json, read for real on every fetch (nothing is seeded: no file is an empty tree).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		static FirebaseDatabase _default = new FirebaseDatabase();
		public static FirebaseDatabase DefaultInstance { get { return _default; } }

		public DatabaseReference RootReference { get { return new DatabaseReference(""); } }

		internal static JToken Load()
		{
			string path = Path.Combine(HostEnvironment.DataPath ?? ".", "FirebaseDatabase.json");
			if (!File.Exists(path)) return null;
			// Strings stay strings (no date guessing), so raw JSON comes back as it was stored.
			using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
				return JToken.Load(reader);
		}

		/// <summary>The node at a "/"-separated path (array items by index), or null when missing.</summary>
		internal static JToken Find(JToken node, string path)
		{
			foreach (string key in path.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				JObject obj = node as JObject;
				JArray arr = node as JArray;
				int index;
				if (obj != null) node = obj[key];
				else if (arr != null && int.TryParse(key, out index) && index >= 0 && index < arr.Count) node = arr[index];
				else node = null;
				if (node == null || node.Type == JTokenType.Null) return null;
			}
			return node;
		}
	}

	public class DatabaseReference
	{
		string _path;
		internal DatabaseReference(string path) { _path = path; }

		public DatabaseReference Child(string pathString) { return new DatabaseReference(_path + "/" + pathString); }

		/// <summary>Reads the tree now; the continuation comes on a later frame.</summary>
		public StandInTask<DataSnapshot> GetValueAsync()
		{
			JToken root = FirebaseDatabase.Load();
			JToken node = root == null ? null : FirebaseDatabase.Find(root, _path);
			Debug.Log("[Database] read " + _path + (node == null ? ": no data" : ""));
			return new StandInTask<DataSnapshot>(new DataSnapshot(node));
		}
	}

	public class DataSnapshot
	{
		JToken _node;
		internal DataSnapshot(JToken node) { _node = node; }

		public bool Exists { get { return _node != null; } }

		/// <summary>Like the SDK: a Dictionary for an object, a List for an array, a long/double/string/bool for a leaf, null when missing.</summary>
		public object Value { get { return ToValue(_node); } }

		public DataSnapshot Child(string path) { return new DataSnapshot(_node == null ? null : FirebaseDatabase.Find(_node, path)); }

		public string GetRawJsonValue() { return _node == null ? null : _node.ToString(Formatting.None); }

		static object ToValue(JToken node)
		{
			if (node == null) return null;
			switch (node.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)node).Properties()) dict[p.Name] = ToValue(p.Value);
					return dict;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)node) list.Add(ToValue(item));
					return list;
				case JTokenType.Integer: return node.Value<long>();
				case JTokenType.Float: return node.Value<double>();
				case JTokenType.Boolean: return node.Value<bool>();
				case JTokenType.Null: return null;
				default: return node.ToString();
			}
		}
	}
}
