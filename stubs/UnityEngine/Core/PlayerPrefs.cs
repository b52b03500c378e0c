// Stand-in for UnityEngine.PlayerPrefs: the values outlive the process in the file PlayerPrefs.txt under Application.persistentDataPath, one "int|string key value" line each (key and value URI-escaped); read on first use, written on every set.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return values;
				foreach (string line in File.ReadAllLines(FilePath)) {
					string[] p = line.Split(' ');
					string value = Uri.UnescapeDataString(p[2]);
					values[Uri.UnescapeDataString(p[1])] = p[0] == "int" ? int.Parse(value) : value;
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }

		static void Set(string key, object value) {
			Values[key] = value;
			var lines = new List<string>();
			foreach (var kv in values) lines.Add((kv.Value is int ? "int " : "string ") + Uri.EscapeDataString(kv.Key) + " " + Uri.EscapeDataString(kv.Value.ToString()));
			File.WriteAllLines(FilePath, lines);
		}

		// For EngineLoop.Reset: drops the copy in memory; the file stays, as it does across a restart.
		internal static void Unload() { values = null; }
	}
}
