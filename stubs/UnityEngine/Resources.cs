// Stand-in for UnityEngine.Resources (files under Engine.ResourcesPath, found by path without extension).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		private static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string candidate in Files(dir))
			{
				if (Path.GetFileNameWithoutExtension(candidate) == file)
				{
					Object asset = LoadFile(candidate, systemTypeInstance);
					if (asset != null)
					{
						return asset;
					}
				}
			}
			return null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Engine.ResourcesPath, path);
			if (Directory.Exists(dir))
			{
				foreach (string file in Files(dir))
				{
					Object asset = LoadFile(file, systemTypeInstance);
					if (asset != null)
					{
						found.Add(asset);
					}
				}
			}
			return found.ToArray();
		}

		// The asset is read now; the request reports done after the next frame.
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest(Load(path, typeof(T)));
		}

		/// <summary>
		/// Here this only drops the asset from the cache, so the next Load of that file builds a
		/// new object; Unity instead frees the asset's loaded data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> pair in cache)
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					keys.Add(pair.Key);
				}
			}
			foreach (string key in keys)
			{
				cache.Remove(key);
			}
		}

		/// <summary>
		/// Frees nothing in this stub, unlike Unity, which unloads assets that are no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void Forget()
		{
			cache.Clear();
		}

		private static string[] Files(string dir)
		{
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		// Loads one file as the type its extension names, if that fits the requested type.
		private static Object LoadFile(string file, Type type)
		{
			Object asset;
			if (cache.TryGetValue(file, out asset) && asset != null)
			{
				return type.IsInstanceOfType(asset) ? asset : null;
			}
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Type kind = KindOf(ext, file);
			if (kind == null || !type.IsAssignableFrom(kind))
			{
				return null;
			}
			if (kind == typeof(TextAsset))
			{
				TextAsset text = new TextAsset();
				text.text = File.ReadAllText(file);
				asset = text;
			}
			else if (kind == typeof(GameObject))
			{
				// A prefab file lists the classes of the components its root carries, one a line;
				// an empty file is a blank object.
				GameObject prefab = new GameObject(name, true);
				foreach (string line in File.ReadAllLines(file))
				{
					if (line.Trim().Length > 0)
					{
						prefab.AddComponent(FindType(line.Trim()));
					}
				}
				asset = prefab;
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(kind))
			{
				asset = ReadScriptableObject(kind, file);
			}
			else
			{
				asset = (Object)Activator.CreateInstance(kind, true);
			}
			asset.name = name;
			cache[file] = asset;
			return asset;
		}

		private static Type KindOf(string ext, string file)
		{
			switch (ext)
			{
			case ".xml":
			case ".txt":
			case ".json":
			case ".bytes":
				return typeof(TextAsset);
			case ".prefab":
				return typeof(GameObject);
			case ".mat":
				return EngineType("Material");
			case ".png":
			case ".jpg":
				return EngineType("Texture2D");
			case ".wav":
			case ".ogg":
			case ".mp3":
				return EngineType("AudioClip");
			case ".shader":
				return EngineType("Shader");
			case ".asset":
				return AssetType(file);
			default:
				return null;
			}
		}

		private static Type EngineType(string name)
		{
			return typeof(Object).Assembly.GetType("UnityEngine." + name);
		}

		// An .asset file is JSON: {"type": "<full class name>", "fields": {...}}.
		private static Type AssetType(string file)
		{
			string text = File.ReadAllText(file);
			if (text.Trim().Length == 0)
			{
				return typeof(ScriptableObject);
			}
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				return FindType(doc.RootElement.GetProperty("type").GetString());
			}
		}

		private static Type FindType(string typeName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = assembly.GetType(typeName);
				if (t != null)
				{
					return t;
				}
			}
			Debug.LogError("No class " + typeName);
			return null;
		}

		private static Object ReadScriptableObject(Type kind, string file)
		{
			ScriptableObject so = ScriptableObject.CreateInstance(kind);
			string text = File.ReadAllText(file);
			if (text.Trim().Length == 0)
			{
				return so;
			}
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				JsonElement fields;
				if (doc.RootElement.TryGetProperty("fields", out fields))
				{
					foreach (JsonProperty p in fields.EnumerateObject())
					{
						FieldInfo f = FindField(kind, p.Name);
						if (f == null)
						{
							Debug.LogWarning("No field " + p.Name + " in " + kind.FullName);
						}
						else
						{
							f.SetValue(so, FromJson(p.Value, f.FieldType));
						}
					}
				}
			}
			return so;
		}

		private static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		private static object FromJson(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (type == typeof(string))
			{
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			}
			if (type == typeof(bool))
			{
				return e.GetBoolean();
			}
			if (type.IsEnum)
			{
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
			}
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
				{
					array.SetValue(FromJson(item, elementType), i++);
				}
				return array;
			}
			return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
		}
	}
}
