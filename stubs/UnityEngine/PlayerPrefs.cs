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
			string v = Get(key, "s:");
			return v ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, "s:" + value);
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

		// A value of another type reads as missing, as in Unity.
		private static string Get(string key, string prefix)
		{
			string v;
			if (Load().TryGetValue(key, out v) && v.StartsWith(prefix))
			{
				return v.Substring(prefix.Length);
			}
			return null;
		}

		private static void Set(string key, string value)
		{
			Load()[key] = value;
			Write();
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
