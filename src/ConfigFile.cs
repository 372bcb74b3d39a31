/*
 * Loads a text resource from the current level variation's folder, else from the Default folder,
 * and returns its text or null; a trailing .yaml is stripped first because Resources.Load takes
 * paths without extensions.
 */
using UnityEngine;

public class ConfigFile {
	public static string ConfigPath {
		get {
			return Application.persistentDataPath + "/config";
		}
	}

	public static string Read(string path) {
		if (path.EndsWith(".yaml")) {
			path = path.Substring(0, path.Length - ".yaml".Length);
		}

		var localizedFile = Resources.Load(RunnerSaveGame.LevelVariation + "/" + path, typeof(TextAsset)) as TextAsset;
		if (localizedFile == null) {
			localizedFile = Resources.Load("Default" + "/" + path, typeof(TextAsset)) as TextAsset;
		}
		if (localizedFile == null)
			return null;
		return localizedFile.text;
	}

	public static void DeleteDownloaded() {
	}
}
