// Stand-in for the Unity engine: Resources (text assets and placeholder prefabs from a folder) and PlayerPrefs (a file).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string name, string text) { this.name = name; this.text = text; }

		public string text { get; }
	}

	public static class Resources
	{
		// Assets a test host registers in place of the engine's prefabs (StandIn.AddAsset).
		internal static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		// <root>/<path>.txt gives a TextAsset; an empty <root>/<path>.prefab gives a prefab GameObject; else null.
		public static Object Load(string path)
		{
			if (_assets.TryGetValue(path, out Object asset)) return asset;
			string root = Root();
			if (root == null) return null;
			string file = Path.Combine(root, path);
			if (File.Exists(file + ".txt")) return new TextAsset(Path.GetFileName(path), File.ReadAllText(file + ".txt"));
			if (File.Exists(file + ".prefab")) return new GameObject(Path.GetFileName(path), false);
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static string Root()
		{
			string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(root)) return root;
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "Assets", "Resources");
				if (Directory.Exists(candidate)) return candidate;
			}
			return null;
		}
	}

	// Kept as "key<TAB>value" lines in PlayerPrefs.txt in the persistent data folder.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] kv = line.Split('\t');
						if (kv.Length == 2 && int.TryParse(kv[1], out int v)) _values[kv[0]] = v;
					}
				return _values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			var lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in _values) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
