// Stand-in for UnityEngine.PlayerPrefs (kept in a file in Engine.DataPath, written on every change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Load().TryGetValue(key, out v) ? v : defaultValue;
		}

		/// <summary>
		/// This stub writes the file on every change, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or the application quits.
		/// </summary>
		public static void SetString(string key, string value)
		{
			Load()[key] = value;
			Write();
		}

		public static bool HasKey(string key)
		{
			return Load().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Load().Remove(key))
			{
				Write();
			}
		}

		internal static void Forget()
		{
			values = null;
			loadedFrom = null;
		}

		private static string FilePath
		{
			get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Load()
		{
			if (values == null || loadedFrom != Engine.DataPath)
			{
				loadedFrom = Engine.DataPath;
				values = File.Exists(FilePath)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
					: new Dictionary<string, string>();
			}
			return values;
		}

		private static void Write()
		{
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}
	}
}
