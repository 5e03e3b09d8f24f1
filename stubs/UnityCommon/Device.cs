// Stand-in for the UnityCommon device-info library (UnityCommon.Device): platform, OS, model, language and a stable device id, read from this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace UnityCommon
{
	public static class Device
	{
		private const string IdFileName = "device_id.txt";

		public static string Platform
		{
			get { return Environment.OSVersion.Platform.ToString(); }
		}

		public static string OSVersion
		{
			get { return Environment.OSVersion.VersionString; }
		}

		public static string Model
		{
			get { return RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture; }
		}

		public static string Language
		{
			get
			{
				string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				return string.IsNullOrEmpty(language) || language == "iv" ? "en" : language;
			}
		}

		// Made once and kept in the data folder; without a usable folder, derived from the machine name.
		public static string ID
		{
			get
			{
				string folder = Application.persistentDataPath;
				if (!string.IsNullOrEmpty(folder))
				{
					try
					{
						string path = Path.Combine(folder, IdFileName);
						if (File.Exists(path))
						{
							string saved = File.ReadAllText(path).Trim();
							if (saved.Length > 0)
								return saved;
						}
						string made = Guid.NewGuid().ToString("N");
						Directory.CreateDirectory(folder);
						File.WriteAllText(path, made);
						return made;
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
				byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
			}
		}

		public static IDictionary<string, string> IDs
		{
			get { return new Dictionary<string, string> { { "device_id", ID } }; }
		}
	}
}
