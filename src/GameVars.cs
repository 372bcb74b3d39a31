using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Interface to the static game variables
/// </summary>
public class GameVars
{
	// Game variables

	public static int StartRevives;
	/// <summary>
	/// Revive settings are loaded here, but the revive counts are consumed by code that reads these
	/// fields directly, so the level rule lives there.
	/// </summary>
	public static int EnableRevivesLevel; // The level at which # revives above zero are enabled
	public static int EnableCoinsLevel; // The level at which the player can begin purchasing coins
	public static string FirstPowerUpTutorialFreeItem;
	public static int EnableDrillHeadLevel; // The level at which player can buy drill head
	public static int EnableBounceLevel; // The level at which player can buy bounce
	public static int EnableComboLevel; // The level at which player triggers a combo
	public static int EnableCityEndlessLevel; // Level where Endless Mode appears on level select (City)
	public static int EnableJunkEndlessLevel; // Level where Endless Mode appears on level select (Junk)
	public static int EnableRuinsEndlessLevel; // Level where Endless Mode appears on level select (Ruins)
	public static int EnableMinesEndlessLevel; // Level where Endless Mode appears on level select (Mines)
	public static int BouncePrice; // Cost of Bounce in timegems
	public static int DrillHeadPrice; // Cost of Drill Head in timegems
	public static int BallisticsPrice; // Cost of Bounce shoe in coins
	public static int DivePrice; // Cost of Drill shoe in coins
	public static int SlowMoPrice; // Cost of Slow Mo item in coins
	public static float CoinsPerMeterOnWin; // Coins per meter for playing endless
	public static float CoinsPerMeterOnLose; // Coins per meter for playing endless
	public static int CoinsPerHighStakes; // Number of timegems that ennables high stakes
	public static float RotationTimePerDirection; // Seconds for body to rotate 90 degrees
	public static float RotationVisualLookAhead; // Seconds of lookahead time used for rotation visuals
	public static int BouncesPerHelmet; // Number of times bounce is used per helmet
	public static int DrillsPerHelmet; // Number of times drill is used per helmet
	public static float ComboCoinsExponent; // Controls the form of the combo coins curve
	public static float ComboCoinsFactor; // Controls the scale of the combo coins curve
	public static int KongregateIncentiveCoins; // How many coins Kongregate incentivized viewers receive. The same as 3E because it is also 3 days and they only view one ad per day

	public static int CoinsPerCompleteStatue; // How much a baltazar scream is rewarded

	// Other vars
	public static string CurrentEvent = "eventChristmas.yaml"; // Run event?
	/// <summary>
	/// Setting CurrentEvent to null or an empty string turns events off everywhere HasEvent is
	/// checked.
	/// </summary>
	public static bool HasEvent { get { return !String.IsNullOrEmpty(CurrentEvent); } }

	// Initialize / set defaults

	static GameVars() 
	{
		// The static constructor runs Reload once on first access, so every field holds a file
		// value or a default before any getter reads it.
		Reload();
	}

	// Helper functions for enabling features based on the progress of the player

	public static bool CoinsEnabled { get { return RunnerSaveGame.GetLevel(EnableCoinsLevel - 1).Playable && RunnerSaveGame.FirstPowerupTutorialComplete; } }
	/// <summary>
	/// LevelIndex is zero-based while the Enable*Level settings are one-based: with
	/// EnableCityEndlessLevel 13, endless opens once index 12 is playable.
	/// </summary>
	public static bool EndlessCityEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableCityEndlessLevel; } }
	public static bool EndlessJunkEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableJunkEndlessLevel; } }
	public static bool EndlessRuinsEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableRuinsEndlessLevel; } }
	public static bool EndlessMinesEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableMinesEndlessLevel; } }

	/// <summary>
	/// Mines endless is not part of this check, so a player with only Mines unlocked would not
	/// count as endless-enabled.
	/// </summary>
	public static bool EndlessEnabled { get { return EndlessCityEnabled || EndlessJunkEnabled || EndlessRuinsEnabled; } }

	public static bool DrillEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableDrillHeadLevel; } }
	public static bool BounceEnabled { get { return RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1 >= EnableBounceLevel; } }

	// Reload the game vars from the YAML file
	public static void Reload() {
		string fileContent = ConfigFile.Read("gamevars.yaml");
		YamlObject root = null;

		// If we have loaded the game vars file, get it for reading out the differen variables
		if (fileContent != null) {
			// With no settings file, root stays null and every variable below takes its default.
			root = YamlObject.load(fileContent);
		}

		// Function to load a variable from the loaded file, and if not found, use the given default var
		Func<string, int, int> loadIntVar = (string name, int defaultValue) =>
		{
			if (root == null)
				return defaultValue;
			
			// A key missing from the file or of the wrong type falls back to the default rather
			// than failing the load.
			YamlObject obj = root.get(name);
			return obj.isInt() ? obj.i() : defaultValue;
		};
		Func<string, float, float> loadFloatVar = (string name, float defaultValue) =>
		{
			if (root == null)
				return defaultValue;

			YamlObject obj = root.get(name);
			// Only values parsed as doubles are accepted, so a float written as a whole number
			// such as 1 may not pass isDouble and would keep its default.
			return obj.isDouble() ? (float)obj.d() : defaultValue;
		};
		
		// Load the game vars from yaml file, or if not available default values
		StartRevives = loadIntVar("StartRevives", 20);
		EnableRevivesLevel = loadIntVar("EnableRevivesLevel", 3);
		EnableCoinsLevel = loadIntVar("EnableCoinsLevel", 5);
		// This value is not read from the file, so it cannot be tuned without a code change.
		FirstPowerUpTutorialFreeItem = StoreManager.Coins1000Pack; // Must be the coin tier that corresponds to the price required for the subsequent powerup in FillPowerUpTutorialMenu (currently coins 1000 and bounce shoe)
		EnableDrillHeadLevel = loadIntVar("EnableDrillHeadLevel", 5);
		EnableBounceLevel = loadIntVar("EnableBounceLevel", 10);
		EnableComboLevel = loadIntVar("EnableComboLevel", 4);
		EnableCityEndlessLevel = loadIntVar("EnableCityEndlessLevel", 13);
		EnableJunkEndlessLevel = loadIntVar("EnableJunkEndlessLevel", 27);
		EnableRuinsEndlessLevel = loadIntVar("EnableRuinsEndlessLevel", 48);
		EnableMinesEndlessLevel = loadIntVar("EnableMinesEndlessLevel", 69);
		BouncePrice = loadIntVar("BouncePrice", 250);
		DrillHeadPrice = loadIntVar("DrillHeadPrice", 250);
		BallisticsPrice = loadIntVar("BallisticsPrice", 2000);
		DivePrice = loadIntVar("DivePrice", 3000);
		SlowMoPrice = loadIntVar("SlowMoPrice", 4000);
		CoinsPerMeterOnWin = loadFloatVar("CoinsPerMeterOnWin", 0.2F);
		CoinsPerMeterOnLose = loadFloatVar("CoinsPerMeterOnLose", 0);
		CoinsPerHighStakes = loadIntVar("CoinsPerHighStakes", 50);
		RotationTimePerDirection = loadFloatVar("RotationTimePerDirection", 0.2F);
		RotationVisualLookAhead = loadFloatVar("RotationVisualLookAhead", 0);
		BouncesPerHelmet = loadIntVar("BouncesPerHelmet", 7);
		DrillsPerHelmet = loadIntVar("DrillsPerHelmet", 9);
		ComboCoinsExponent = loadFloatVar("ComboCoinsExponent", 1.3F);
		ComboCoinsFactor = loadFloatVar("ComboCoinsFactor", 0.6F);
		KongregateIncentiveCoins = loadIntVar("KongregateIncentiveCoins", 500);
		CoinsPerCompleteStatue = loadIntVar("CoinsPerCompleteStatue", 750);
	}
}
