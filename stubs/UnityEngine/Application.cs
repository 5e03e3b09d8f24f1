// Stand-in for UnityEngine.Application, Screen, Debug, RemoteSettings and UnityException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
	}

	public static class Application
	{
		private static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "shortfused-data");

		/// <summary>Data folder; the setter is the host's. PlayerPrefs are reloaded from a new folder on next use.</summary>
		public static string persistentDataPath
		{
			get { return s_PersistentDataPath; }
			set
			{
				if (s_PersistentDataPath == value) return;
				s_PersistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		public static readonly List<string> OpenedUrls = new List<string>();

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
			OpenedUrls.Add(url);
		}

		private static bool s_Quitting;

		public static void Quit()
		{
			if (s_Quitting || Engine.QuitRequested) return;
			s_Quitting = true;
			try
			{
				Engine.SendApplicationQuit();
			}
			finally
			{
				s_Quitting = false;
			}
			Engine.QuitRequested = true;
		}

		public static string version => "1.0";
		public static string buildGUID => "5f1c0b7e2d9a4c3b8e6f0a1d2c3b4a59";
		public static string identifier => "com.shortfused.game";
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
	}

	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static float dpi => 400f;
		public static Rect safeArea => new Rect(0f, 0f, width, height);
	}

	public static class Debug
	{
		private static void Write(string text)
		{
			Console.Error.WriteLine("[log] " + text);
		}

		public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Write(string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void LogWarning(object message) { Write("Warning: " + (message?.ToString() ?? "Null")); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning: " + string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void LogError(object message) { Write("Error: " + (message?.ToString() ?? "Null")); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: " + string.Format(CultureInfo.InvariantCulture, format, args)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>Remote settings read from remote_settings.json ({"Key": number}) in Application.persistentDataPath, else the caller's default.</summary>
	public static class RemoteSettings
	{
		private static bool TryGet(string key, out JsonElement value)
		{
			value = default;
			try
			{
				string path = Path.Combine(Application.persistentDataPath, "remote_settings.json");
				if (!File.Exists(path)) return false;
				using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty(key, out var v))
						return false;
					value = v.Clone();
					return true;
				}
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
			{
				Debug.LogWarning("remote_settings.json unreadable: " + e.Message);
				return false;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			if (!TryGet(key, out var v)) return defaultValue;
			if (v.ValueKind == JsonValueKind.Number && v.TryGetDouble(out double d)) return (int)d;
			if (v.ValueKind == JsonValueKind.String && int.TryParse(v.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
			return defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static float GetFloat(string key, float defaultValue)
		{
			if (!TryGet(key, out var v)) return defaultValue;
			if (v.ValueKind == JsonValueKind.Number && v.TryGetDouble(out double d)) return (float)d;
			if (v.ValueKind == JsonValueKind.String && float.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
			return defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static string GetString(string key, string defaultValue)
		{
			if (!TryGet(key, out var v)) return defaultValue;
			return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			if (!TryGet(key, out var v)) return defaultValue;
			if (v.ValueKind == JsonValueKind.True) return true;
			if (v.ValueKind == JsonValueKind.False) return false;
			if (v.ValueKind == JsonValueKind.Number) return v.GetDouble() != 0;
			return defaultValue;
		}
	}
}
