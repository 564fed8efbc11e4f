// Stands in for Unity's PlayerPrefs: kept in a JSON file at Host.PrefsPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> s_Values;
		static string s_LoadedFrom;

		static Dictionary<string, string[]> Values
		{
			get
			{
				if (s_Values == null || s_LoadedFrom != Host.PrefsPath)
				{
					s_LoadedFrom = Host.PrefsPath;
					s_Values = new Dictionary<string, string[]>();
					try
					{
						if (File.Exists(s_LoadedFrom))
							s_Values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(s_LoadedFrom)) ?? s_Values;
					}
					catch (JsonException ex) { Debug.LogError("PlayerPrefs file unreadable: " + ex.Message); }
				}
				return s_Values;
			}
		}

		static void Set(string key, string type, string value)
		{
			Values[key] = new[] { type, value };
			// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
			// until Save or application quit.
			Save();
		}
		static string Get(string key, string type) => Values.TryGetValue(key, out string[] v) && v.Length == 2 && v[0] == type ? v[1] : null;

		public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "string", value ?? "");
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(Host.PrefsPath));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(Host.PrefsPath, JsonSerializer.Serialize(Values));
		}
	}
}
