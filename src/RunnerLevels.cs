/*
 * Reads level definitions from YAML config. RunnerLevels scans statue1.yaml, statue2.yaml and
 * onward into Statues, and gives each level its statue, its part and a running global Index. It
 * also caches levels read from named resources. GetLevel returns the shared objects, while Load
 * and LoadFromResource return clones. Reload(runner, ...) copies a level's scene settings into an
 * existing Runner.
 */
using System.Collections.Generic;

public class RunnerLevel {
	public int Index;
	public int Statue;
	public int Part;
	public int Distance;

	public RunnerScene[] Scenes;
	public string Location = string.Empty;
	public string BackgroundOption;
	public string LoadResource;
	public bool InvertCameraX = false;
	public string UnlockCharacter = string.Empty;
	public float WallSpeedMultiplier = 1f;

	public RunnerLevel() {
	}

	/// <summary>
	/// Index, Statue, Part and LoadResource are left for RunnerLevels to fill in. The wall
	/// multiplier stays 1 unless the key holds a double. InvertCameraX is set only from an int key,
	/// and is true when that int is above zero.
	/// </summary>
	public RunnerLevel(YamlObject yaml) {
		Distance = yaml.get("distance").i();
		Location = yaml.get("location").s();
		BackgroundOption = yaml.get("backgroundOption").s();
		Scenes = new RunnerScene[yaml.get("scenes").Count];
		if (yaml.get("wallSpeedMultiplier").isDouble())
			WallSpeedMultiplier = (float)yaml.get("wallSpeedMultiplier").d();
		if (yaml.get("invertCameraX").isInt())
			InvertCameraX = yaml.get("invertCameraX").i() > 0;
		UnlockCharacter = yaml.get("unlockCharacter").s();

		int arrayIndex = 0;
		foreach (YamlObject sceneObj in yaml.get("scenes")) {
			Scenes[arrayIndex] = new RunnerScene(sceneObj);
			arrayIndex++;
		}
	}

	public string Title {
		get {
			// A level of the current event takes a localized title keyed by its Number, so Index 2
			// gives a key ending in 3.
			if (GameVars.HasEvent && LoadResource == GameVars.CurrentEvent) {
				return I2.Loc.ScriptLocalization.Get("ChristmasLevelTitle" + (Index + 1), false);
			}
			// A statue or part out of range gives an empty title rather than an exception.
			if (Statue < 0 || Part < 0 || Statue >= StatueMeshes.Instance.Statues.Length || Part >= StatueMeshes.Instance.Statues[Statue].PartNames.Length) {
				return string.Empty;
			}
			return StatueMeshes.Instance.Statues[Statue].PartNames[Part];
		}
	}

	public int Number {
		get {
			return Index + 1;
		}
	}

	/// <summary>
	/// Builds new scene and subscene objects so the caller can change them without touching the
	/// cached level. The tag values are assigned directly, not copied.
	/// </summary>
	public RunnerLevel Clone() {
		var clone = new RunnerLevel();
		clone.Index = Index;
		clone.Scenes = new RunnerScene[Scenes.Length];
		clone.LoadResource = LoadResource;
		clone.InvertCameraX = InvertCameraX;
		clone.UnlockCharacter = UnlockCharacter;
		clone.BackgroundOption = BackgroundOption;
		clone.Location = Location;
		clone.WallSpeedMultiplier = WallSpeedMultiplier;
		clone.Statue = Statue;
		clone.Part = Part;
		for (int i = 0; i < clone.Scenes.Length; i++) {
			// Each cloned scene takes the level's BackgroundOption, not the scene's own.
			clone.Scenes[i] = new RunnerScene {
				Name = Scenes[i].Name,
				BackgroundOption = BackgroundOption,
				Subscenes = new RunnerSubscene[Scenes[i].Subscenes.Length],
				EndlessMode = Scenes[i].EndlessMode
			};
			for (int j = 0; j < clone.Scenes[i].Subscenes.Length; j++) {
				clone.Scenes[i].Subscenes[j] = new RunnerSubscene {
					MinDistance = Scenes[i].Subscenes[j].MinDistance,
					MaxDistance = Scenes[i].Subscenes[j].MaxDistance,
					IncludeTags = Scenes[i].Subscenes[j].IncludeTags,
					ExcludeTags = Scenes[i].Subscenes[j].ExcludeTags,
					OverlaySectionName = Scenes[i].Subscenes[j].OverlaySectionName,
				};
			}
		}
		clone.Distance = Distance;
		return clone;
	}
}

public class RunnerLevels {
	static Dictionary<string, List<RunnerLevel>> levelCache = new Dictionary<string, List<RunnerLevel>>();
	public static List<List<RunnerLevel>> Statues;
	public static int LevelCount;

	static RunnerLevels() {
		Reload();
	}

	public static void Reload(){
		Statues = new List<List<RunnerLevel>>();
		int statueNo = 1;
		while (true) {
            // Statue files must be numbered without gaps, because the first number that reads as
            // null ends the scan.
            string content = ConfigFile.Read("statue" + statueNo + ".yaml");
            if (content == null)
				break;
			var yaml = YamlObject.load(content);
			var statue = new List<RunnerLevel>();
			Statues.Add(statue);
			foreach (YamlObject levelObj in yaml) {
				statue.Add(new RunnerLevel(levelObj));
			}
			statueNo++;
		}

		// Assign global indices
		int index = 0;
		// For example, with statues of 3 and 4 levels, statue 1 part 2 gets Index 5, and
		// LevelCount becomes 7.
		for (int i = 0; i < Statues.Count; i++) {
			for (int j = 0; j < Statues[i].Count; j++) {
				Statues[i][j].Statue = i;
				Statues[i][j].Part = j;
				Statues[i][j].Index = index++;
			}
		}
		LevelCount = index;
		levelCache.Clear();
	}

	public static List<RunnerLevel> GetLevelsForStatue(int statue) {
		return Statues[statue];
	}

	public static List<RunnerLevel> GetLevelsForResource(string levelResource) {
		List<RunnerLevel> levels;
		// Each resource is parsed once. Later calls return the same list and the same level
		// objects.
		if (levelCache.TryGetValue(levelResource, out levels)) {
			return levels;
		}

		levels = new List<RunnerLevel>();
		var content = ConfigFile.Read(levelResource);
		var yaml = YamlObject.load(content);
		// A sequence gives one level per entry, with Index set to its position. A single mapping
		// gives one level with Index -1.
		if (yaml.isSequence()) {
			for (int i = 0; i < yaml.Count; i++) {
				RunnerLevel level = new RunnerLevel(yaml.get(i));
				level.Index = i;
				level.LoadResource = levelResource;
				levels.Add(level);
			}
		} else {
			var level = new RunnerLevel(yaml);
			level.Index = -1;
			level.LoadResource = levelResource;
			levels.Add(level);
		}
		levelCache[levelResource] = levels;
		return levels;
	}

	/// <summary>
	/// Gives the same number that Reload stores as Index, so part 2 of the statue after one with 3
	/// levels gives 5.
	/// </summary>
	public static int GetLevelNumber(int statue, int part) {
		int levelNo = 0;
		for (int i = 0; i < statue; i++) {
			levelNo += Statues[i].Count;
		}
		return levelNo + part;
	}

	public static RunnerLevel GetLevel(int levelIndex) {
		return GetLevel(string.Empty, levelIndex);
	}

	public static RunnerLevel GetLevel(string levelResource, int levelIndex) {
		if (string.IsNullOrEmpty(levelResource)) {
			// Subtracts each statue's count until the index fits. With counts 3 and 4, index 5
			// becomes 2 and returns Statues[1][2]. A negative index, or one past the total, gives
			// null.
			for (int i = 0; i < Statues.Count; i++) {
				if (levelIndex < 0)
					break;
				if (levelIndex < Statues[i].Count)
					return Statues[i][levelIndex];
				levelIndex -= Statues[i].Count;
			}
		} else {
			var levels = GetLevelsForResource(levelResource);
			if (levels != null && levelIndex >= 0 && levelIndex < levels.Count)
				return levels[levelIndex];
		}
		return null;
	}

	public static RunnerLevel Load(int levelIndex) {
		var level = GetLevel(levelIndex);
		if (level == null)
			return null;
		return level.Clone();
	}

	public static RunnerLevel LoadFromResource(string path, int index = -1) {
		var levels = GetLevelsForResource(path);
		// An index of -1 means the first level. Any other index out of range gives null.
		if (index >= 0 && index < levels.Count) {
			return levels[index].Clone();
		} else if (index == -1 && levels.Count > 0) {
			return levels[0].Clone();
		}
		return null;
	}

	public static void Reload(Runner runner, int levelNumber) {
		// The level must exist and have at least as many scenes and subscenes as the runner, since
		// neither is checked before indexing.
		var level = GetLevel(levelNumber);
		for (int i = 0; i < runner.Scenes.Length; i++) {
			runner.Scenes[i].Name = level.Scenes[i].Name;
			runner.Scenes[i].BackgroundOption = level.BackgroundOption;
			for (int j = 0; j < runner.Scenes[i].Subscenes.Length; j++) {
				runner.Scenes[i].Subscenes[j].MinDistance = level.Scenes[i].Subscenes[j].MinDistance;
				runner.Scenes[i].Subscenes[j].MaxDistance = level.Scenes[i].Subscenes[j].MaxDistance;
				runner.Scenes[i].Subscenes[j].IncludeTags = level.Scenes[i].Subscenes[j].IncludeTags;
				runner.Scenes[i].Subscenes[j].ExcludeTags = level.Scenes[i].Subscenes[j].ExcludeTags;
				runner.Scenes[i].Subscenes[j].OverlaySectionName = level.Scenes[i].Subscenes[j].OverlaySectionName;
			}
		}
		runner.RoundDistance = level.Distance;
	}
}
