// Stand-in for UnityEngine.PlayerPrefs: key/value store persisted as JSON in Application.persistentDataPath/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// File shape: {"ints":{"k":1},"floats":{"k":1.5},"strings":{"k":"v"}}
		private sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store s_Store;

		public static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		private static Store Data
		{
			get
			{
				if (s_Store == null) Load();
				return s_Store;
			}
		}

		private static void Load()
		{
			s_Store = new Store();
			try
			{
				if (File.Exists(FilePath))
				{
					var loaded = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath));
					if (loaded != null)
					{
						s_Store.ints = loaded.ints ?? new Dictionary<string, int>();
						s_Store.floats = loaded.floats ?? new Dictionary<string, float>();
						s_Store.strings = loaded.strings ?? new Dictionary<string, string>();
					}
				}
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
			{
				Debug.LogError("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
			}
		}

		internal static void Unload() { s_Store = null; }
		internal static void Reload() { Load(); }

		private static void RemoveOthers(string key)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
		}

		public static void SetInt(string key, int value) { RemoveOthers(key); Data.ints[key] = value; }
		public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }

		public static void SetFloat(string key, float value) { RemoveOthers(key); Data.floats[key] = value; }
		public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static void SetString(string key, string value) { RemoveOthers(key); Data.strings[key] = value ?? ""; }
		public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }

		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { RemoveOthers(key); }

		public static void DeleteAll()
		{
			Data.ints.Clear();
			Data.floats.Clear();
			Data.strings.Clear();
		}

		public static void Save()
		{
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				string tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
				File.Move(tmp, FilePath, true);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Debug.LogError("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
			}
		}
	}
}
