// Stands in for Unity's PlayerPrefs (a JSON file in Engine.DataFolder) and Resources (files under the build's Resources/ folder and registered assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		internal static bool dirty;

		static string FilePath => Path.Combine(Engine.DataFolder, "PlayerPrefs.json");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
					{
						JsonElement v = p.Value[1];
						switch (p.Value[0].GetString())
						{
							case "i": prefs[p.Name] = v.GetInt32(); break;
							case "f": prefs[p.Name] = v.GetSingle(); break;
							default: prefs[p.Name] = v.GetString(); break;
						}
					}
				return prefs;
			}
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			dirty = true;
		}

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");

		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

		public static bool HasKey(string key) => Prefs.ContainsKey(key);

		public static void Save()
		{
			var json = Prefs.ToDictionary(kv => kv.Key, kv => new object[] { kv.Value is int ? "i" : kv.Value is float ? "f" : "s", kv.Value });
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(json));
			dirty = false;
		}
	}

	public static class Resources
	{
		static Dictionary<string, string> files;

		/// Resources/ files by path without extension, case-insensitive as Unity's lookup is.
		static Dictionary<string, string> Files
		{
			get
			{
				if (files != null) return files;
				files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				string root = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (Directory.Exists(root))
					foreach (string f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						string key = Path.ChangeExtension(rel, null);
						if (!files.ContainsKey(key)) files[key] = f;
					}
				return files;
			}
		}

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = null;
			if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				asset = LoadText(path);
			if (asset == null) asset = Engine.LoadAsset(path);
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static TextAsset LoadText(string path)
		{
			string key = "text:" + path;
			if (Engine.assetCache.TryGetValue(key, out Object cached)) return (TextAsset)cached;
			if (!Files.TryGetValue(path.Trim('/'), out string file)) return null;
			var asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			Engine.assetCache[key] = asset;
			return asset;
		}

		/// <summary>
		/// Nothing is unloaded here: the stub returns a new AsyncOperation at once, while Unity's
		/// call frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
