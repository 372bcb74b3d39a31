/*
 * Persists game progress as key-value entries in one shared SaveGameStore: levels, the coin
 * ledgers, revives, settings, tutorial flags, ownership, records and ad quotas. Typed properties
 * and helpers go through the Get/Set wrappers at the bottom, which write into Store. Save then
 * asks SaveGameBehaviour to serialize that store to local preferences. Level saves are JSON
 * strings, parsed lazily into a per-resource cache that OnChanged drops whenever Store reports a
 * change or a coin, revive or level update completes, and the Changed event passes that
 * notification on to listeners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class RunnerSaveGame {
	/// <summary>
	/// Backing store shared with SaveGameBehaviour, which serializes it for local and cloud saves
	/// and merges loaded data into it.
	/// </summary>
	public static SaveGameStore Store = new SaveGameStore();
	private static bool enableSave = true;

// level data
	private static Dictionary<string, List<RunnerLevelSave>> LevelSaves  = new Dictionary<string, List<RunnerLevelSave>>();
	/// <summary>
	/// Lazily computed highest playable level; null means MaxPlayableLevel must walk the levels
	/// again.
	/// </summary>
	private static RunnerLevelSave maxPlayableLevel =null;

    public static string[] LevelVariations = { "Default", "Hard" };

	/// <summary>
	/// Subscribing here means any change Store reports clears the level cache, so cached levels
	/// cannot outlive the data they were parsed from.
	/// </summary>
	static RunnerSaveGame ()
	{
		Store.Changed+=OnChanged;
	}
	
	public static event Action Changed;
	
	/// <summary>
	/// Writes still go into Store while saving is off; only Save is skipped. Turning saving back on
	/// flushes at once, so those pending values reach disk.
	/// </summary>
	public static bool EnableSave {
		get {
			return enableSave;
		}
		set {
			enableSave=value;
			if (enableSave)
			{
				Save();
			}
		}
	}
	
	// levels data

	public static RunnerLevelSave GetLevel (int levelIndex )
	{
		return GetLevel(string.Empty,levelIndex);
	}

	/// <summary>
	/// Returns the cached entry if there is one; otherwise parses the stored JSON, falls back to a
	/// fresh save where only index 0 is playable, and caches the result. A negative index yields
	/// null, and any other index yields a non-null level.
	/// </summary>
	public static RunnerLevelSave GetLevel (string levelResource,int levelIndex )
	{
		// Normalized because the empty string is the default set's key in both LevelKey and the
		// cache, and a null dictionary key would throw.
		if (levelResource == null) {
			levelResource = string.Empty;
		}
		if (levelIndex < 0)
			return null;

		List<RunnerLevelSave> levelsAtResource;
		LevelSaves.TryGetValue(levelResource,out levelsAtResource);

		if (levelsAtResource != null) {
			// Slots padded with null by CacheLevel count as misses and fall through to the store.
			if (levelIndex < levelsAtResource.Count && levelsAtResource[levelIndex]!=null)
			{
				return levelsAtResource[levelIndex];
			}
		}

		RunnerLevelSave level = null;
		var serializedLevel=GetString(LevelKey(levelResource,levelIndex));
		if (!string.IsNullOrEmpty(serializedLevel)) {
			try {
				level = RunnerLevelSave.FromJson(serializedLevel);
			}
			catch (Exception ex) {
				Debug.LogError(ex.ToString());
			}

		}

		if (level == null) {
			level = new RunnerLevelSave () { LevelIndex = levelIndex, Playable = (levelIndex == 0) };	
		}

		// Overwrites whatever resource the JSON held, so the cache and later SaveLevel keys use
		// the resource the level was requested under.
		level.LevelResource = levelResource;
		CacheLevel (level);
		return level;
	}


	/// <summary>
	/// Caches the level, writes its JSON under its key and persists. LevelResource must be non-null
	/// because it is used as a dictionary key.
	/// </summary>
	public static void SaveLevel (RunnerLevelSave level)
	{
		CacheLevel (level);
		SetString (LevelKey (level.LevelResource,level.LevelIndex), level.ToJson ());
		Save();

		if (level.Playable && level.LevelIndex >= MaxPlayableLevel.LevelIndex) {
			maxPlayableLevel = level;
		}

		// Drops the level cache and raises Changed, so the next GetLevel reparses from the store.
		OnChanged (); 


	}

	/// <summary>
	/// Pads the resource's list with nulls up to the level index, then stores the level there. For
	/// example, a list of count 2 and index 4 gets three nulls appended before slot 4 is set.
	/// </summary>
	private static void CacheLevel (RunnerLevelSave level)
	{
		List<RunnerLevelSave> levelsAtResource;
		LevelSaves.TryGetValue(level.LevelResource,out levelsAtResource);

		if (levelsAtResource == null) {
			levelsAtResource = new List<RunnerLevelSave>();
			LevelSaves[level.LevelResource]=levelsAtResource;
		}
		while (level.LevelIndex>=levelsAtResource.Count) {
			levelsAtResource.Add(null);
		}

		levelsAtResource[level.LevelIndex] = level;
	}

	/// <summary>
	/// Walks levels from 0 upward and keeps the last playable one. GetLevel is never null for these
	/// indices, so the loop ends at the first level that is not playable. With levels 0 to 2
	/// playable and 3 not, the result is level 2.
	/// </summary>
	public static RunnerLevelSave MaxPlayableLevel {
		get {
			if (maxPlayableLevel == null) {
				for (int i = 0; ; i++) {
					var level=GetLevel (i);
					if (level != null && level.Playable) {
						maxPlayableLevel = level;
					} else {
						break;
					}
				}
			}
			return maxPlayableLevel;
		}
	}




	/// <summary>
	/// Keys look like RunnerLevel[3] for the default set and RunnerLevel[res][3] for a named
	/// resource.
	/// </summary>
	private static string LevelKey (string levelResource,int level)
	{
		if (string.IsNullOrEmpty(levelResource)) {
			return "RunnerLevel[" + level + "]";
		} else {
			return "RunnerLevel[" + levelResource + "][" + level + "]";
		}
	}

	/// <summary>
	/// The balance is derived from three ledgers and never stored itself. For example, 100 bought,
	/// 50 earned and 30 spent gives 120.
	/// </summary>
	public static int TotalCoins {
		get {
			return RunnerSaveGame.CoinsIncomeStore + RunnerSaveGame.CoinsIncomeGame - RunnerSaveGame.CoinsExpenses;
		}
	}

	public static int CoinsIncomeStore {
		get {
			return GetInt ("CoinsIncomeStore", 0);
		}
		private set {
			SetInt ("CoinsIncomeStore", value);
		}
	}

	public static int CoinsIncomeGame {
		get {
			return GetInt ("CoinsIncomeGame", 0);
		}
		private set {
			SetInt ("CoinsIncomeGame", value);
		}
	}

	public static int CoinsExpenses {
		get {
			return GetInt ("CoinsExpenses", 0);
		}
		private set {
			SetInt ("CoinsExpenses", value);
		}
	}

	/// <summary>
	/// Each coin mutator adjusts one ledger through its private setter, persists, then notifies
	/// listeners through OnChanged.
	/// </summary>
	public static void SpendCoins (int coins)
	{
		CoinsExpenses += coins;
		Save();
		OnChanged(); 
	}

	public static void RefundCoins (int coins)
	{
		CoinsExpenses -= coins;
		Save();
		OnChanged(); 
	}

	public static void AddCoinsGame (int coins)
	{
		CoinsIncomeGame += coins;
		Save();
		OnChanged(); 
	}

	public static void AddCoinsStore (int coins)
	{
		CoinsIncomeStore += coins;
		Save();
		OnChanged(); 
	}

	/// <summary>
	/// Sets game income to the amount and zeroes the other two ledgers, so TotalCoins afterwards
	/// equals coins.
	/// </summary>
	public static void ResetCoins (int coins)
	{
		CoinsIncomeGame = coins;
		CoinsIncomeStore = CoinsExpenses = 0;
		Save();
		OnChanged(); 
	}

	/// <summary>
	/// Reads GameVars.StartRevives until a value has been written.
	/// </summary>
	public static int Revives {
		get {
			return GetInt ("Revives", GameVars.StartRevives);
		}
	}

	public static void AddRevives (int revives)
	{
		// Clamped at zero: with 2 revives, adding -5 stores 0.
		SetInt ("Revives", Math.Max (RunnerSaveGame.Revives + revives, 0));
		Save();
		OnChanged(); 
	}

	public static void ResetRevives (int revives)
	{
		SetInt ("Revives", revives);
		Save();
		OnChanged(); 
	}

	public static int SelectedLevelNumber {
		get {
			return GetInt ("SelectedLevelNumber", 1);
		}
		set {
			SetInt ("SelectedLevelNumber", value);
			Save();
		}
	}

	public static int SelectedMenuScreen {
		get {
			return GetInt ("SelectedMenuScreen", 0);
		}
		set {
			SetInt ("SelectedMenuScreen", value);
		}
	}

	public static bool EnableSound {
		get {
			return GetInt ("EnableSound", 1) != 0;
		}
		set {
			SetInt ("EnableSound", value ? 1 : 0);
			Save();
		}
	}

    public static bool EnableMusic
    {
        get
        {
            return GetInt("EnableMusic", 1) != 0;
        }
        set
        {
            SetInt("EnableMusic", value ? 1 : 0);
            Save();
        }
    }

	public static bool DisableRateUsView {
		get {
			return GetBool ("DisableRateUsView", false);
		}
		set {
			SetBool ("DisableRateUsView", value);
			Save();
		}
	}
	
	public static bool FirstPowerupTutorialComplete {
		get {
			return GetInt("FirstPowerupTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("FirstPowerupTutorialComplete", value ? 1 : 0);
			Save();
		}
	}
	
	public static bool BouncyTutorialComplete {
		get {
			return GetInt("BouncyTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("BouncyTutorialComplete", value ? 1 : 0);
			Save();
		}
	}
	
	public static bool SlowMoTutorialComplete {
		get {
			return GetInt("SlowMoTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("SlowMoTutorialComplete", value ? 1 : 0);
			Save();
		}
	}
	
	public static bool DiveTutorialComplete {
		get {
			return GetInt("DiveTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("DiveTutorialComplete", value ? 1 : 0);
			Save();
		}
	}
	
	public static bool ReviveTutorialComplete {
		get {
			return GetInt("ReviveTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("ReviveTutorialComplete", value ? 1 : 0);
			Save();
		}
	}

	public static bool PowerUpStoreIntroComplete {
		get {
			return GetInt("PowerUpStoreIntroComplete", 0) != 0;
		}
		set {
			SetInt ("PowerUpStoreIntroComplete", value ? 1 : 0);
			Save();
		}
	}
		
	public static bool ChristmasTutorialComplete {
		get {
			return GetBool("ChristmasTutorialComplete");
		}
		set {
			SetBool ("ChristmasTutorialComplete", value);
			Save();
		}
	}
	
	public static bool PowerUpStoreOpened {
		get {
			return GetInt("PowerUpStoreOpened", 0) != 0;
		}
		set {
			SetInt ("PowerUpStoreOpened", value ? 1 : 0);
			Save();
		}
	}
	
	public static bool EndlessTutorialComplete {
		get {
			return GetInt("EndlessTutorialComplete", 0) != 0;
		}
		set {
			SetInt ("EndlessTutorialComplete", value ? 1 : 0);
			Save();
		}
	}

	public static bool KongregateIncentiveGiven {
		get {
			return GetInt("KongregateIncentiveGiven", 0) != 0;
		}
		set {
			SetInt ("KongregateIncentiveGiven", value ? 1 : 0);
			Save();
		}
	}

    public static bool TriedPlayServicesLogin  {
        get  {
            return GetBool("TriedPlayServicesLogin");
        }
        set  {
            SetBool("TriedPlayServicesLogin", value);
            Save();
        }
    }

    public static string LevelVariation
    {
        get
        {
            return GetString("LevelVariation");
        }
        set
        {
            SetString("LevelVariation", value);
            Save();
        }
    }

	/// <summary>
	/// Best score per endless level, kept under EndlessRecord[level].
	/// </summary>
	public static string LevelRecordKey (string level)
	{
		return "EndlessRecord[" + level + "]";
	}

	public static int GetLevelRecord (string level)
	{
		return GetInt (LevelRecordKey (level), 0);
	}

	/// <summary>
	/// Writes only when the score beats the stored record and returns the resulting best. For
	/// example, a record of 40 and a score of 30 leaves the store alone and returns 40.
	/// </summary>
	public static int UpdateLevelRecord (string level, int score)
	{
		var key = LevelRecordKey (level);
		int record = GetInt (key, 0);
		if (score > record) {
			record = score;
			SetInt (key, record);
		}
		return record;
	}

	private static string PowerUpOwnedKey (string id)
	{
		return "PowerUpOwned[" + id + "]";
	}

	public static bool PowerUpOwned (string id)
	{
		return GetInt (PowerUpOwnedKey (id), 0) != 0;
	}

	public static void SetPowerUpOwned (string id, bool owned)
	{
		SetInt (PowerUpOwnedKey (id), owned ? 1 : 0);
		Save();
	}

	/// <summary>
	/// The coin doubler's ownership is recorded like any other power-up, under the id
	/// StoreManager.CoinDoubler.
	/// </summary>
	public static bool HasCoinDoubler {
		get {
			return RunnerSaveGame.PowerUpOwned (StoreManager.CoinDoubler);
		}
	}


	public static string PowerUpEquip {
		get {
			return GetString ("PowerUpEquip", string.Empty);
		}
		set {
			SetString ("PowerUpEquip", value);
		}
	}

	public static string CurrentCharacter {
		get {
            return GetString("CurrentCharacter", "BulletBoy");
		}
		set {
			SetString ("CurrentCharacter", value);
		}
	}

	private static string CharacterOwnedKey (string id)
	{
		return "Character[" + id + "]";
	}

	public static bool CharacterOwned (string id)
	{
		return GetInt (CharacterOwnedKey (id), 0) != 0;
	}

	public static void SetCharacterOwned (string id, bool owned)
	{
		SetInt (CharacterOwnedKey (id), owned ? 1 : 0);
		Save();
	}

	public static string ConfigFileVersion {
		get {
			return GetString ("ConfigFileVersion", "");
		}
		set {
			SetString ("ConfigFileVersion", value);
			Save();
		}
	}

	public static string GetAdViewsKey (string adviews)
	{
		return "AdsViewsLeft[" + adviews + "]";
	}

	/// <summary>
	/// A missing entry reads as a day five days before today, with defaultValue ads left.
	/// </summary>
	public static AdViewsInDay GetAdViewsInDay (string key, int defaultValue = 1000)
	{
		return new AdViewsInDay {
			Day = GetDate (GetAdViewsKey (key) + "[day]", DateTime.Today.AddDays (-5)),
			AdsLeft = GetInt (GetAdViewsKey (key) + "[views]", defaultValue)
		};
	}

	/// <summary>
	/// Day and count are stored as two keys, the prefix plus [day] and the prefix plus [views].
	/// </summary>
	public static void SetAdViewsInDay (string key, AdViewsInDay value)
	{
		SetDate (GetAdViewsKey (key) + "[day]", value.Day);
		SetInt (GetAdViewsKey (key) + "[views]", value.AdsLeft);
		Save();
	}

	public static AdViewsInDay VideoViewsLeft {
		get {
			return GetAdViewsInDay ("videos");
		}
		set {
			SetAdViewsInDay ("videos", value);
		}
	}

	public static AdViewsInDay InterstitialsLeft {
		get {
			return GetAdViewsInDay ("interstitials");
		}
		set {
			SetAdViewsInDay ("interstitials", value);
		}
	}

	// common
	
	public static void Clear ()
	{
		// Wipes the store and persists the empty state, then drops the level cache and the
		// max-playable marker so neither keeps stale data.
		RunnerSaveGame.DeleteAll ();
		RunnerSaveGame.Save();
		LevelSaves.Clear();
		maxPlayableLevel = null;
	
	}

	public static void ClearWithoutSave ()
	{
		// Same reset as Clear, but the persisted save stays on disk until the next Save.
		RunnerSaveGame.DeleteAll ();
		LevelSaves.Clear();
		maxPlayableLevel = null;
		
	}

	/// <summary>
	/// Both Store.Changed and the mutators above route through here, so cache invalidation and
	/// notification happen together.
	/// </summary>
	private static void OnChanged ()
	{
		LevelSaves.Clear();
		maxPlayableLevel = null;
		if (Changed != null)
			Changed.Invoke ();
	}

	public static void DeleteAll ()
	{
		Store.DeleteAll ();
	}

	public static float GetFloat (string key, float defaultValue = 0)
	{
		return Store.GetFloat (key, defaultValue);
	}

	public static int GetInt (string key, int defaultValue = 0)
	{
		return Store.GetInt (key, defaultValue);
	}

	public static string GetString (string key, string defaultValue = "")
	{
		return Store.GetString (key, defaultValue);
	}

	public static void Save ()
	{
		// Outside play mode, such as in the editor, saving is never suppressed; in play mode it is
		// skipped while EnableSave is false.
		if (Application.isPlaying && !EnableSave)
			return;
        SaveGameBehaviour.SaveLocal();
	}

	public static void SetFloat (string key, float value)
	{
		Store.SetFloat (key, value);
	}

	public static void SetInt (string key, int value)
	{
		Store.SetInt (key, value);
	}
	public static void SetString (string key, string value)
	{
		Store.SetString (key, value);
	}

	public static void SetBool (string key, bool value)
	{
		SetInt (key, value ? 1 : 0);
	}

	public static bool GetBool (string key, bool defaultValue = false)
	{
		// Only a stored 1 counts as true.
		return GetInt (key, defaultValue ? 1 : 0) == 1;
	}

	private static void SetDate (string key, DateTime dateTime)
	{
		// The invariant culture keeps the stored text parseable by GetDate whatever the device
		// locale is.
		SetString (key, dateTime.ToString (CultureInfo.InvariantCulture));
	}

	private static DateTime GetDate (string key)
	{
		return GetDate (key, DateTime.Now);
	}

	private static DateTime GetDate (string key, DateTime dateTime)
	{
		// The fallback is formatted and reparsed through the same path, so missing and stored
		// dates are handled alike.
		string dateString = GetString (key, dateTime.ToString (CultureInfo.InvariantCulture));
		return DateTime.Parse (dateString, CultureInfo.InvariantCulture);
	}
}
