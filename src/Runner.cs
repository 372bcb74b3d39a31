/*
 * Runs one play of a runner level: it loads the level and scene data, spawns the player prefabs,
 * resets each run with a seeded section generator, tracks distance every tick, and drives the
 * loss, win, retry and revive flows. Load runs first and fills Scenes and the level fields.
 * ActivateLevel then subscribes to cannon and player events and registers Tick, and the ticker's
 * checkpoint reset calls CheckpointReset to start a run. Cannon events move the play along:
 * entering a safe-start cannon stores a revive point, and firing a scene's end cannon either
 * shifts the player into the next scene or starts EndLevel. The static NextLoadResource,
 * NextLoadLevel and NextSeed are one-shot requests that are cleared once read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Runtime.CompilerServices;


public class Runner : SingletonMonoBehaviour<Runner>
{
	/// <summary>
	/// One-shot level request, read and cleared by LoadNextLevelInfo; when non-empty it takes
	/// priority over NextLoadLevel.
	/// </summary>
	public static string NextLoadResource;
	/// <summary>
	/// -1 means no level index is requested.
	/// </summary>
	public static int NextLoadLevel = -1;

	/// <summary>
	/// Incremented each time the lose-view coroutine starts; being static, it keeps counting across
	/// runs and instances.
	/// </summary>
	public static int Runs;
	/// <summary>
	/// Seed for the next run. At -1, CheckpointReset picks a random seed, and the value is set back
	/// to -1 after each use.
	/// </summary>
	public static int NextSeed = -1;

	bool destroyed;
	
	/// <summary>
	/// Container for the spawned Prefabs. If an object with this name already exists in the scene
	/// it is reused, and the prefabs are not instantiated again.
	/// </summary>
	private GameObject bulletboyAndStuff;
	public GameObject[] Prefabs;

	/// <summary>
	/// When positive, displayed distances are scaled so the first scene's end cannon reads as this
	/// many meters.
	/// </summary>
	public float RoundDistance;

	public RunnerScene[] Scenes;
	public string LoadResource;

	/// <summary>
	/// -1 means no indexed level; decides whether wall speed, camera inversion and the win view use
	/// level data.
	/// </summary>
	public int LoadLevel = -1;
	/// <summary>
	/// With nearestEnd, makes each near-end cue play at most once until the next reset or revive.
	/// </summary>
	bool nearEnd;
	bool nearestEnd;


	/// <summary>
	/// Index into Scenes; set to 0 on each reset and advanced only by EndCannonFired.
	/// </summary>
	private int currentScene;

	public GameObject FallingClouds;

	[HideInInspector]
	public bool IsEndCannonFired;

	[HideInInspector]
	public bool LevelEnded;
	
	[HideInInspector]
	public bool PieceGrabbed;

	[HideInInspector]
	public int Seed;

	public MovingWall Wall;
	FocusCamera MainCamera;

	public Vector3 StartOffset = new Vector3(5f, 0f, 0f);

	/// <summary>
	/// Replaced in CheckpointReset by a generator seeded from Seed, so the same seed gives the same
	/// section layout.
	/// </summary>
	System.Random sectionsRandom = new System.Random();

	/// <summary>
	/// Analytics payload for the current play. It is created at run start and nulled after the
	/// first "play_ends" event, so each play reports one ending.
	/// </summary>
	private Dictionary<string, object> kongEvent;

	/// <summary>
	/// Factor from world units to displayed meters; 1 unless RoundDistance is set.
	/// </summary>
	float scaleDistance = 1f;

	/// <summary>
	/// Furthest whole distance past distanceReference; it never decreases during a run.
	/// </summary>
	private int lastDistance;

	/// <summary>
	/// Whole units from the player, or the player's cannon, to the current scene's end cannon,
	/// clamped at 0.
	/// </summary>
	private int lastDistanceRemaining;

	/// <summary>
	/// World x counted as zero distance; grows by each scene shift so CurrentDistance keeps
	/// counting across scenes.
	/// </summary>
	private float distanceReference;

	private Cannon lastSafeCannon;

	RunnerScene.SectionInstance lastSafeCannonSectionInstance;

	/// <summary>
	/// Also used by IsBelowSections: falling more than 100 units below this point counts as below
	/// the course.
	/// </summary>
	Vector3 lastSafeCannonPosition;

	public ScoreCount ScoreCount = new ScoreCount();
	
	public int ReviveCount;

	[HideInInspector]
	public bool RevivedForFree;

	[HideInInspector]
	public Ability StartWithAbility;

	/// <summary>
	/// Picks the endless lose view first, otherwise the VR or normal variant depending on whether
	/// VR is available.
	/// </summary>
	LoseView loseView
	{
		get
		{
			if (CurrentScene.EndlessMode)
			{
				return Gui2.Instance.EndlessLoseView;
			}

			bool hasVr = SupersonicManager.Instance.VRAvailable;
			return hasVr ? Gui2.Instance.LoseWithVRView : Gui2.Instance.LoseView;
		}
	}

	/// <summary>
	/// The view picked at the moment of loss, so the menu button handler and the deferred
	/// ShowAnimated act on the same view.
	/// </summary>
	LoseView currentLoseView;

	public RunnerScene CurrentScene
	{
		get
		{
			return Scenes[currentScene];
		}
	}

	public int ReviveCost
	{
		get
		{
			// Doubles with each revive: counts 0 to 5 give 1, 2, 4, 8, then 16 lowered to 15, then
			// 32.
			int cost = (int)Mathf.Pow(2, Runner.Instance.ReviveCount);
			if (cost == 16)
			{
				cost = 15;
			}
			return cost;
		}
	}

	public RunnerScene.SectionInstance LastSafeCannonSectionInstance
	{
		get
		{
			return lastSafeCannonSectionInstance;
		}
	}

	/// <summary>
	/// Measured only from the first scene's end cannon and truncated to an int.
	/// </summary>
	public int TotalDistance
	{
		get
		{
			if (Scenes.Length == 0)
			{
				return 0;
			}
			return (int)Scenes[0].EndCannonPosition.x;
		}
	}

	public string CurrentSectionName
	{
		get
		{
			if (currentScene >= Scenes.Length)
			{
				return string.Empty;
			}

			// Looks up the section under the player's x in the current scene; empty string when
			// none is found.
			var section = Scenes [currentScene].FindSection (BulletBoy.transform.position.x);

			if (section == null)
			{
				return string.Empty;
			}

			return section.name;
		}
	}

	protected override void Awake()
	{
		initPriority = TickerPriority.Runner;
		base.Awake();
	}

	/// <summary>
	/// A resource path wins over a bare index. Both requests are cleared whatever happens, and the
	/// result is null when neither was set.
	/// </summary>
	public static RunnerLevel LoadNextLevelInfo()
	{
		RunnerLevel levelInfo = null;
		if (!string.IsNullOrEmpty(NextLoadResource))
		{
			levelInfo = RunnerLevels.LoadFromResource(NextLoadResource, NextLoadLevel);
		}
		else if (NextLoadLevel >= 0)
		{
			levelInfo = RunnerLevels.Load(NextLoadLevel);
		}

		NextLoadLevel = -1;
		NextLoadResource = null;

		return levelInfo;
	}

	/// <summary>
	/// Info comes first from the argument, then from the static request, then from the inspector
	/// fields, which allows play straight from the editor.
	/// </summary>
	public void Load(RunnerLevel info = null)
	{
		CreateMainAudio();

		// Only load level info singleton if loading with the level number
		if (info == null)
		{
			info = LoadNextLevelInfo ();
		}

		// Load level from editor info if nothing found
		// So it works if playing from editor
		if (info == null)
		{
			if (!string.IsNullOrEmpty(LoadResource))
			{
				info = RunnerLevels.LoadFromResource(LoadResource, LoadLevel);
			}
			else if (LoadLevel >= 0)
			{
				info = RunnerLevels.Load(LoadLevel);
			}
		}

		// Use the level info
		if (info != null)
		{
			// Overwrites the fields so that later GetLevel and save lookups use the level actually
			// loaded.
			Scenes = info.Scenes;
			RoundDistance = info.Distance;
			LoadResource = info.LoadResource;
			LoadLevel = info.Index;	
		}

		// Add prefabs to scene
		if (bulletboyAndStuff == null)
		{
			bulletboyAndStuff = GameObject.Find("BulletBoyAndStuff");
		}

		if (bulletboyAndStuff == null)
		{
			bulletboyAndStuff = new GameObject("BulletBoyAndStuff");
			bulletboyAndStuff.transform.parent = transform.parent;

			if (Prefabs != null)
			{
				for (int i = 0; i < Prefabs.Length; i++)
				{
					if (Prefabs[i] == null)
						continue;
					// Instantiated under the container; removing "(Clone)" lets the objects be
					// found by their prefab names.
					var instance = Instantiate(Prefabs[i]);
					instance.name = instance.name.Replace("(Clone)", string.Empty);
					instance.transform.parent = bulletboyAndStuff.transform;

					// The first instance carrying each component is used, and references already
					// set in the inspector are kept.
					Wall = Wall != null ? Wall : (MovingWall) instance.GetComponent(typeof (MovingWall));
					MainCamera = MainCamera != null ? MainCamera : (FocusCamera) instance.GetComponent(typeof (FocusCamera));

					if (Wall != null)
					{
						AudioMixerFixer.FixAudioMixer(Wall.gameObject);
					}
				}
			}
		}

		// Indexed levels take their wall speed and camera inversion from level data; other levels
		// fall back to 1 and no inversion.
		if (LoadLevel >= 0)
		{
			RunnerLevel level = RunnerLevels.GetLevel(LoadResource, LoadLevel);
			if (Wall != null)
			{
				Wall.SpeedMultiplier = level.WallSpeedMultiplier;
			}
			if (MainCamera != null)
			{
				MainCamera.InvertX = level.InvertCameraX;
			}
		}
		else
		{
			if (Wall != null)
			{
				Wall.SpeedMultiplier = 1f;
			}

			if (MainCamera != null)
			{
				MainCamera.InvertX = false;
			}
		}

		StatueMeshes.Instance.LocalizePartNames();
	}

	public string Level
	{
		get
		{
			return Scenes[0].Name;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	public IEnumerator ActivateLevelRoutine()
	{
		yield return null;
	}

	/// <summary>
	/// Activates the level's parent and runs the scenes' second load phase. It then has the ticker
	/// init behaviours, do a checkpoint reset (which reaches CheckpointReset) and run first-start
	/// logic.
	/// </summary>
	public void ActivateLevel()
	{
		if (destroyed)
		{
			return;
		}

		transform.parent.gameObject.SetActive(true);

		for (int i = 0; i < Scenes.Length; i++)
		{
			Scenes[i].LoadPartTwo(this);
		}

		MainAudio.FadeIn ("musicFadeVolume", 0.3f);
		SceneTicker.Ticker.InitBehaviours();
		SceneTicker.Ticker.DoCheckpointReset();
		SceneTicker.Ticker.DoLevelFirstStart();

		BBInput.Instance.enabled = true;

		Cannon.SaveCheckpoint = false;
		LocalTickerAdd(TickerPriority.BeforeCannon, Tick);

		// Removing each handler before adding it leaves exactly one subscription even if
		// ActivateLevel runs again.
		CannonManager.Instance.OnCannonFired -= HandleOnCannonFired;
		CannonManager.Instance.OnCannonFired += HandleOnCannonFired;
		CannonManager.Instance.OnCannonEnter -= HandleOnCannonEnter;
		CannonManager.Instance.OnCannonEnter += HandleOnCannonEnter;
		BulletBoy.OnDead -= ShowLoseView;
		BulletBoy.OnDead += ShowLoseView;

		BulletBoy.OnBounce -= HandleBBBounce;
		BulletBoy.OnBounce += HandleBBBounce;

		if (Scenes.Length > 0 && Scenes [0].Root != null)
		{
			AudioMixerFixer.FixAudioMixer (Scenes [0].Root);
		}
	}

	/// <summary>
	/// Endless sections are also refreshed on bounces, not only when a cannon fires.
	/// </summary>
	private void HandleBBBounce(Cannoneer c, Bouncer b)
	{
		CurrentScene.UpdateEndlessSections (BulletBoy.transform.position);
	}

	protected override void OnDestroy()
	{
		// The managers are checked first because they may already be destroyed at teardown.
		if (CannonManager.HasInstance())
		{
			CannonManager.Instance.OnCannonFired -= HandleOnCannonFired;
			CannonManager.Instance.OnCannonEnter -= HandleOnCannonEnter;
		}
		if (BulletBoy != null)
		{
			BulletBoy.OnDead -= ShowLoseView;
			BulletBoy.OnBounce -= HandleBBBounce;
		}

		base.OnDestroy();
	}

	public RunnerScene.SectionInstance CurrentSectionInstanceFor(Transform transform)
	{
		return Scenes[currentScene].CurrentSectionInstanceFor(transform);
	}

	/// <summary>
	/// Starts a fresh run: clears revive state, returns to the first scene with a new seeded
	/// layout, places the player in the start cannon, resets distance tracking and the HUD.
	/// </summary>
	public override void CheckpointReset()
	{
		base.CheckpointReset();
		InGameMusicFilter();

		RevivedForFree = false;
		lastSafeCannon = null;
		lastSafeCannonSectionInstance = null;

		// Each run starts in the first scene; EndCannonFired moves currentScene to the next one.
		currentScene = 0;
		// Example: NextSeed 42 gives Seed 42 and the same layout again; NextSeed -1 gives a random
		// seed.
		Seed = NextSeed >= 0 ? NextSeed : new System.Random().Next();
		NextSeed = -1;
		sectionsRandom = new System.Random(Seed);

		Debug.Log("Sections seed: " + Seed);

		for (int i = 0; i < Scenes.Length; i++)
		{
			// Only the first scene's root stays active; the others turn on when EndCannonFired
			// moves into them.
			Scenes [i].Root.SetActive (i == 0);
			Scenes[i].Reset(this, sectionsRandom);
		}

		if (Camera.main != null)
		{
			Camera.main.GetComponent<FocusCamera>().Reset();
		}

		if (Recorder.HasInstance())
		{
			Recorder.Instance.LevelStart();
		}

		// mission_number is the 1-based level number, or null in endless mode.
		kongEvent = new Dictionary<string, object>
		{
			{ "play_id", DateTime.UtcNow + "-" + Time.time + "-" + new System.Random().Next(1000000000) },
			{ "mode", CurrentScene.EndlessMode ? "Endless" : "Level" },
			{ "map_name", CurrentScene.Name },
			{ "mission_number", CurrentScene.EndlessMode ? null : (object)(LoadLevel + 1) }
		};
		KongregateAPI.GetAPI().Analytics.AddEvent("play_starts", kongEvent);

		// The player leaves any cannon and the ticker takes control before entering the start
		// cannon.
		if (BulletBoy.CurrentCannon != null)
		{
			BulletBoy.CurrentCannon.Exit();
		}

		BulletBoy.CedeControl();
		Scenes [0].StartCannon.Enter (BulletBoy);

		distanceReference = 0f;

		lastDistance = 0;
		// Remaining distance starts at the full first-scene distance.
		lastDistanceRemaining = (int) Scenes[0].EndCannonPosition.x;

		if (RoundDistance > 0f)
		{
			// Example: RoundDistance 100 with the end cannon at x 200 gives 100.9 / 200 = 0.5045,
			// so the full 200 units display as (int)100.9 = 100.
			scaleDistance = (RoundDistance + 0.9f) / Scenes [0].EndCannonPosition.x;
			Debug.Log ("Scale distance error " + RoundDistance + "/" + Scenes [0].EndCannonPosition.x + " " + (int)(Mathf.Abs (scaleDistance - 1f) * 100f) + "%");
		}
		else
		{
			scaleDistance = 1f;
		}

		nearEnd = nearestEnd = false;

		GameTime.NormalSpeedAll();
		// The HUD changes run through RunOnInstance, which takes a delegate that uses
		// Gui2.Instance.
		Gui2.RunOnInstance(this, delegate
		{
			Gui2.Instance.HideAllExceptLoading();
			Gui2.Instance.CounterView.ResetMap();
			Gui2.Instance.CounterView.ShowAnimated();

			if (GameVars.CoinsEnabled)
			{
				Gui2.Instance.CoinCounterView.ShowAnimated();
				Gui2.Instance.CoinCounterView.ResetCoins();
			}
			// The power-ups picker is hidden when the run already starts with an ability.
			if (StartWithAbility == null)
			{
				Gui2.Instance.PowerUpsView.ShowAnimated();
			}
			Gui2.Instance.PauseView.Show();

			ScoreCount.ResetScoreCount();
		});

		HideFallingClouds();

		ReviveCount = 0;
		PieceGrabbed = false;

		RunnerSaveGame.EnableSave = true;
		RunnerSaveGame.EnableSave = false;
	}

	/// <summary>
	/// When an interstitial ad is available, it logs ad start, waits for the ad, logs ad end and
	/// pauses 0.1 s before showing the stored lose view.
	/// </summary>
	IEnumerator ShowLoseViewCoroutine()
	{
		Runs++;
		if (SupersonicManager.HasInstance() && SupersonicManager.instance.ISAvailable)
		{
			var swrveMap = new Dictionary<string, object>
			{
				{"is_optional", false},
				{"ad_type", "Interstitial"},
				{"context_of_offer", "Revive screen"}	
			};
			KongregateAPI.GetAPI().Analytics.AddEvent("ad_start", swrveMap);

			yield return TickerWait.ForCoroutine(RunCoroutine(SupersonicManager.instance.ShowInterstitial()));

			swrveMap = new Dictionary<string, object>
			{
				{"reward", "None"},
				{"ad_type", "Interstitial"},
				{"context_of_offer", "Revive screen"}	
			};
			KongregateAPI.GetAPI().Analytics.AddEvent("ad_end", swrveMap);
			yield return TickerWait.ForSeconds(0.1f);
		}
		currentLoseView.ShowAnimated();
	}

	/// <summary>
	/// Runs through the OnDead event. It reports the loss, records endless progress and coins,
	/// fills the lose view title, hides the HUD and switches the music filter.
	/// </summary>
	private void ShowLoseView()
	{
		RunnerSaveGame.EnableSave = true;
		currentLoseView = loseView;
		currentLoseView.MenuButton.Click = delegate
		{
			if (kongEvent != null)
			{
				kongEvent["end_type"] = "Quit";
				KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", kongEvent);
				kongEvent = null;
			}
			currentLoseView.HideAnimated();
			LoadMenu();
		};

		// Example: TotalDistance 300, remaining 120, scale 1 gives 180 reported as covered.
		int distance = (int)((TotalDistance - lastDistanceRemaining) * scaleDistance);

		if (Recorder.HasInstance())
		{
			Recorder.Instance.LevelFail(distance);
		}

		if (kongEvent != null)
		{
			kongEvent["end_type"] = "Loss" + (ReviveCount > 0 ? "-revive" : string.Empty);
			KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", kongEvent);
			kongEvent = null;
		}

		if (CurrentScene.EndlessMode)
		{
			// Endless losses earn coins from lastDistance (an endless course has no end cannon to
			// measure from) and keep it as the course's record.
			int coins = (int)(lastDistance * GameVars.CoinsPerMeterOnWin);
			ScoreCount.AddScoreCount(I2.Loc.ScriptLocalization.MetersQuantity.Replace("{Meters}", lastDistance.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture)), coins);
			RunnerSaveGame.UpdateLevelRecord(LoadResource, lastDistance);
			RunnerSaveGame.AddCoinsGame(coins);
			currentLoseView.SmallTitle.text = I2.Loc.ScriptLocalization.MetersQuantity.Replace("{Meters}", lastDistance.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture));
		}
		else
		{
			// Level mode shows unscaled meters left, not meters covered.
			currentLoseView.SmallTitle.text = I2.Loc.ScriptLocalization.MetersLeft.Replace("{Meters}", lastDistanceRemaining.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture));
		}
		

		RunCoroutine(ShowLoseViewCoroutine());
		
		Gui2.Instance.CounterView.HideAnimated();

		Gui2.Instance.CoinCounterView.HideAnimated();

		BBInput.Instance.enabled = false;


		// The menu button is only offered once the first level has been completed.
		currentLoseView.MenuButtonContainer.gameObject.SetActive(RunnerSaveGame.GetLevel(0).Completed);
		Gui2.Instance.PauseView.Hide();
		
		MenuMusicFilter();
	}

	/// <summary>
	/// Logs the restart at most once, then runs the reset on the scene ticker.
	/// </summary>
	public void Retry(bool fade = true)
	{		
		if (kongEvent != null)
		{
			kongEvent["end_type"] = "Restarted";
			KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", kongEvent);
			kongEvent = null;
		}

		SceneTicker.Run(RetryCoroutine(fade));
	}

	/// <summary>
	/// With fade, it waits for the fade-in, resets everything, holds the fade for three more
	/// updates, fades out, and only then grants StartWithAbility. Without fade, no ability is
	/// granted.
	/// </summary>
	IEnumerator RetryCoroutine(bool fade)
	{
		if (fade)
		{
			Gui2.Instance.FadeView.ShowAnimated();

			while (Gui2.Instance.FadeView.IsPlaying)
			{
				yield return TickerWait.ForUpdate(TickerPriority.First);
			}
		}

		Gui2.Instance.CurrencyCounterView.Hide();
		loseView.Hide();
		Gui2.Instance.WinView.Hide();

		if (EndCannon != null)
		{
			EndCannon.Reset();
		}
		LevelEnded = false;
		
		MainAudio.Instance.Mixer.SetFloat("musicFadeVolume", 0f);
		SceneTicker.Ticker.DoCheckpointReset();

		BBInput.Instance.enabled = true;

		if (fade)
		{
			for (int i = 0; i < 3; i++)
			{
				yield return TickerWait.ForUpdate(TickerPriority.First);
			}

			Gui2.Instance.FadeView.HideAnimated();

			while (Gui2.Instance.FadeView.IsPlaying)
			{
				yield return TickerWait.ForUpdate(TickerPriority.First);
			}

			if (StartWithAbility != null)
			{
				PowerUpManager.Instance.Activate(StartWithAbility);
				StartWithAbility = null;
			}
		}
	}

	public RunnerEndCannon EndCannon
	{
		get
		{
			// Searches the last section of the last scene, inactive objects included, into a
			// reused list. It returns the first match or null and clears the list for the next
			// call.
			Scenes.Last().SectionSequence.Last().Section.GetComponentsInChildren<RunnerEndCannon>(true, this.endCannons);
			var result = endCannons.Count > 0 ? endCannons[0] : null;
			this.endCannons.Clear();
			return result;
		}
	}

	private List<RunnerEndCannon> endCannons = new List<RunnerEndCannon>(1);

	/// <summary>
	/// Stops the wall and reports the win with the full scaled distance. It then waits for the
	/// player to arrive at the end cannon before awarding coins, showing the win view and saving
	/// progress.
	/// </summary>
	IEnumerator EndLevel()
	{
		RunnerSaveGame.EnableSave = true;

		if (Wall)
		{
			Wall.StopMoving();
			MainAudio.FadeOut("wallVolume", 0.3f);			
		}

		Gui2.Instance.PauseView.Hide();

		int distance = (int)(TotalDistance * scaleDistance);

		if (Recorder.HasInstance())
		{
			Recorder.Instance.LevelSuccess(distance);
		}

		if (kongEvent != null)
		{
			kongEvent["end_type"] = "Won" + (ReviveCount > 0 ? "-revive" : string.Empty);
			KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", kongEvent);
			kongEvent = null;
		}

		RunnerEndCannon endCannon = EndCannon;

		while (!endCannon.Arrived)
		{
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}

		LevelEnded = true;

		// Coins for distance

		if (GameVars.CoinsEnabled)
		{
			// Example: distance 200 at 0.5 coins per meter gives 100 coins, or 200 with the
			// doubler.
			int coins = (int)(distance * GameVars.CoinsPerMeterOnWin);

			if (RunnerSaveGame.HasCoinDoubler)
			{
				coins *= 2;
			}

			ScoreCount.AddScoreCount(I2.Loc.ScriptLocalization.MetersQuantity.Replace("{Meters}", distance.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture)), coins);
			RunnerSaveGame.AddCoinsGame(coins);
		}

		// End screen

		Gui2.Instance.CounterView.HideAnimated();
		Gui2.Instance.CoinCounterView.HideAnimated();

		if (LoadLevel >= 0)
		{
			RunnerLevel level = RunnerLevels.GetLevel(LoadResource, LoadLevel);
			Gui2.Instance.WinView.SetLevelComplete(level.Number);
			Gui2.Instance.WinView.SetPieceName(level.Title);
			// Points level selection at the next level number.
			RunnerSaveGame.SelectedLevelNumber = level.Number + 1;

		}
		else
		{
			Gui2.Instance.WinView.SetLevelComplete(0);
			Gui2.Instance.WinView.SetPieceName("Piece Name");
		}

		Gui2.Instance.WinView.ShowAnimated();

		RunnerLevelSave save = RunnerSaveGame.GetLevel(LoadResource, LoadLevel);
		if (save != null)
		{
			KongregateAPI.GetAPI().Stats.Submit("user_level", save.LevelIndex+ 1);
			KongregateWebAPI.SubmitStat("Level", save.LevelIndex + 1);
			save.Completed = true;
			// A piece grabbed in any earlier win stays recorded.
			save.PieceGrabbed = save.PieceGrabbed || PieceGrabbed;
			RunnerSaveGame.SaveLevel(save);
		}
		// Completing a level makes the next one playable when a save exists for it.
		save = RunnerSaveGame.GetLevel(LoadResource, LoadLevel + 1);
		if(save != null)
		{
			save.Playable = true;
			RunnerSaveGame.SaveLevel(save);
		}

		Gui2.Instance.WinView.NextLevelButton.Click = delegate
		{
			Gui2.Instance.WinView.HideAnimated();
			// The menu loads only after the end cannon's leave finishes.
			endCannon.Leave(() => LoadMenu());
		};

		Gui2.Instance.WinView.ReplayButton.Click = delegate
		{
			if (PowerUpManager.HasInstance())
			{
				PowerUpManager.Instance.Reset();
			}
			Retry();
		};
	}

	public void LoadMenu()
	{
		if (PowerUpManager.HasInstance())
		{
			PowerUpManager.Instance.Reset();
		}
		LoadingScreen.Instance.LoadMenu();
	}

	public float CurrentDistance
	{
		// World x past distanceReference, so distance keeps counting after scene shifts.
		get { return BulletBoy.transform.position.x - distanceReference; }
	}

	/// <summary>
	/// Registered at BeforeCannon priority. It updates the distances and HUD, plays near-end cues
	/// and kills a player falling below the course.
	/// </summary>
	void Tick()
	{
		lastDistance = Math.Max(lastDistance, (int) CurrentDistance);

		if (BulletBoy.State != CannoneerState.Dying && BulletBoy.State != CannoneerState.Falling)
		{
			// While the player sits in a cannon, the cannon's position is used.
			var transform = BulletBoy.CurrentCannon != null ? BulletBoy.CurrentCannon.transform : BulletBoy.transform;
			lastDistanceRemaining = (int) Mathf.Max(0f, Scenes[currentScene].EndCannonPosition.x - transform.position.x);

			float endPosition = Mathf.Max(0f, Scenes[currentScene].EndCannonPosition.x);

			if (Gui2.Instance != null)
			{
				if (CurrentScene.EndlessMode)
				{
					Gui2.Instance.CounterView.SetDistance(lastDistance, 0);
				}
				else
				{
				  	// The second argument is progress: end at 200 with 50 remaining gives 0.75.
				  	Gui2.Instance.CounterView.SetDistance((int)(lastDistanceRemaining * scaleDistance), 1f - lastDistanceRemaining / endPosition);

				    // Example with TotalDistance 400 and 35 remaining: 0.0875 is under 0.1 but 35
				    // is not under 30, so the near cue plays instead. Setting nearestEnd also sets
				    // nearEnd, so the weaker cue never follows.
				    if (!nearestEnd && lastDistanceRemaining * 1f / TotalDistance < 0.1f && lastDistanceRemaining < 30)
				    {
				        Gui2.Instance.CounterView.PlayNearestEnd();
				        nearEnd = nearestEnd = true;
				    }
				    else if (!nearEnd && lastDistanceRemaining * 1f / TotalDistance < 0.2f && lastDistanceRemaining < 60)
				    {
				        Gui2.Instance.CounterView.PlayNearEnd();
				        nearEnd = true;
				    }
				}
			}
		}

		if (BulletBoy.State == CannoneerState.Flying && IsBelowSections(BulletBoy))
		{
			BulletBoy.DieFalling("Runner fall");

			if (FallingClouds != null)
			{
				RunCoroutine(ShowFallingClouds());
			}
		}
	}

	IEnumerator ShowFallingClouds()
	{
		// Bottom-centre of the viewport at the player's depth. The clouds rise from 2 units below
		// it to 2 units above over 0.5 s of fixed time.
		Vector3 reference = FocusCamera.Instance.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5f, 0f, BulletBoy.transform.position.z - FocusCamera.Instance.transform.position.z));
		Vector3 startPos = reference + Vector3.down * 2;
		Vector3 endPos = reference - Vector3.down * 2;
		float time = 0.5f;
		float startTime = GameTime.FixedTime;

		while (GameTime.FixedTime - startTime < time)
		{
			float t = (GameTime.FixedTime - startTime) / time;
			FallingClouds.transform.position = Vector3.Lerp(startPos, endPos, t);
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}

		FallingClouds.transform.position = endPos;
	}

	private void HideFallingClouds()
	{
		if (FallingClouds != null)
		{
			// Parks the clouds off to the side instead of disabling them.
			FallingClouds.transform.position = new Vector3(-100, 0, 0);
		}
	}

	/// <summary>
	/// Below when 100 units under the last safe cannon. Otherwise a rising flyer is never below, no
	/// visible sections means not below, and being above any visible section or subscene overlay
	/// means not below.
	/// </summary>
	public bool IsBelowSections(Cannoneer cannoneer)
	{
		if (cannoneer.transform.position.y < lastSafeCannonPosition.y - 100)
		{
			return true;
		}

		if (cannoneer.State == CannoneerState.Flying)
		{
			if (cannoneer.trajectory.SpeedAtTime (GameTime.FixedTime).y > 0f)
			{
				return false;
			}
		}

		var sections = Scenes[currentScene].VisibleSections;

		if (sections.Count == 0)
		{
			return false;
		}

		for (int i = 0; i < sections.Count; i++)
		{
			if (IsAboveSection(cannoneer, sections[i].Section))
			{
				return false;
			}
		}

		for (int i = 0; i < CurrentScene.Subscenes.Length; i++)
		{
			if (IsAboveSection (cannoneer, CurrentScene.Subscenes [i].OverlaySection))
			{
				return false;
			}
		}

		return true;

	}

	bool IsAboveSection(Cannoneer cannoneer, RunnerSection section)
	{
		if (section != null && section.Zone != null)
		{
			// Counts as above when no more than 2 units under the zone's playable bottom and
			// within 50 units of its centre in x.
			if (cannoneer.transform.position.y + 2 >= section.Zone.PlayableBounds.min.y)
			{
				if (Mathf.Abs(cannoneer.transform.position.x - section.Zone.PlayableBounds.center.x) < 50f)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The current index is passed in so EndCannonFired acts on the scene whose end cannon fired.
	/// </summary>
	void HandleOnCannonFired(Cannon cannon)
	{
		Gui2.Instance.PowerUpsView.HideAnimated();

		if (Wall)
		{
			Wall.StartMoving();
		}

		if (Scenes[currentScene].IsEndCannon(cannon))
		{
			RunCoroutine(EndCannonFired(currentScene));
		}

		CurrentScene.UpdateEndlessSections (BulletBoy.transform.position);
	}

	/// <summary>
	/// Stores a revive point for safe-start cannons that are not auto-fire or that name a
	/// replacement. The entered cannon's position is kept even when the replacement becomes the
	/// revive cannon.
	/// </summary>
	void HandleOnCannonEnter(Cannon cannon)
	{
		if (cannon.IsSafeStart)
		{
			if (!cannon.AutoFire || cannon.SafeStartReplacement != null)
			{
				var sectionInstance = CurrentSectionInstanceFor(cannon.transform);
				if (sectionInstance != null)
				{
					lastSafeCannon = cannon.SafeStartReplacement ?? cannon;
					lastSafeCannonPosition = cannon.transform.position;
					lastSafeCannonSectionInstance = sectionInstance;
				}
			}
		}

		// Reaching an end cannon clears power-ups and hides the counters before the firing.
		if (CurrentScene.IsEndCannon(cannon))
		{
			if (PowerUpManager.HasInstance())
			{
				PowerUpManager.Instance.Reset();	
			}


			Gui2.Instance.CounterView.HideAnimated();
			Gui2.Instance.CoinCounterView.HideAnimated();
		}
	}

	/// <summary>
	/// Resets the end cannon and event hooks, moves this object's children into the first scene's
	/// Sections, deactivates every scene root child and then the level parent.
	/// </summary>
	public void Deactivate()
	{
		if (EndCannon != null)
		{
			EndCannon.Reset();
		}

		CannonManager.Instance.ClearEvents();
		LevelEnded = false;

		while (transform.childCount > 0)
		{
			transform.GetChild(0).parent = Scenes.First().Sections.transform;
		}

		foreach (var scene in Scenes)
		{
			foreach (Transform obj in scene.Root.transform.Cast<Transform>())
			{
				obj.gameObject.SetActive(false);
			}
		}

		transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// On the last scene it hands off to EndLevel. Otherwise it switches scenes and shifts the
	/// player, trajectory, wall and camera by the end point of the previous scene's last section;
	/// adding delta.x to distanceReference keeps CurrentDistance unchanged.
	/// </summary>
	IEnumerator EndCannonFired(int sceneIndex)
	{
		IsEndCannonFired = true;
		if (sceneIndex == Scenes.Length - 1)
		{
			RunCoroutine(EndLevel());
			yield break;
		}
		else
		{
			Scenes[sceneIndex].Root.SetActive(false);
			Scenes[(sceneIndex + 1) % Scenes.Length].Root.SetActive(true);
			currentScene = sceneIndex + 1;

			Vector3 delta = Scenes[sceneIndex].SectionSequence.Last().Section.End.position;

			BulletBoy.transform.position += delta;
			BulletBoy.trajectory.startPosition += delta;
			BulletBoy.trajectory.position += delta;

			if (Wall)
			{
				Wall.transform.position += delta;
			}

			Camera.main.GetComponent<FocusCamera>().Move(delta);

			distanceReference += delta.x;

		}
	}

	public void MenuMusicFilter()
	{
		// A 1500 low-pass muffles the music behind menus; InGameMusicFilter's 22000 opens it back
		// up.
		MainAudio.Instance.Mixer.SetFloat("musicLowpass", 1500);
	}
	public void InGameMusicFilter()
	{
		MainAudio.Instance.Mixer.SetFloat("musicLowpass", 22000);
	}

	/// <summary>
	/// Needs a stored revive point, the revive-unlock level (a 1-based number, hence -1) being
	/// playable, and a scene without a Path.
	/// </summary>
	public bool CanRevive()
	{
		return 
			lastSafeCannon != null 
			&& lastSafeCannonSectionInstance != null
			&& RunnerSaveGame.GetLevel(GameVars.EnableRevivesLevel-1).Playable
			&& Scenes[currentScene].Path == null;
	}
	
	public void Revive(int cost)
	{
		if (Recorder.HasInstance())
		{
			Recorder.Instance.Revive(lastSafeCannonSectionInstance);
		}

		BulletBoy.CedeControl();
		RunCoroutine(DoReviveCoroutine());

		// A cost of 0 marks the revive as free; otherwise the revives are taken from the save.
		if (cost > 0)
		{
			RunnerSaveGame.AddRevives(-cost);
		}
		else
		{
			RevivedForFree = true;
		}
	}

	/// <summary>
	/// Behind a fade it resets the camera, ragdoll, power-ups, combo and ticker state, puts the
	/// player back in the safe cannon and pulls the wall back. Input stays off until that section
	/// is visible.
	/// </summary>
	IEnumerator DoReviveCoroutine()
	{
		Gui2.Instance.FadeView.ShowAnimated();

		while (Gui2.Instance.FadeView.IsPlaying)
		{
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}

		ReviveCount++;

		Camera.main.GetComponent<FocusCamera>().Reset();
		HideFallingClouds();

		BulletBoy.UpdateCharacter();
		BulletBoy.ResetRagdoll();
		BulletBoy.DisableRagdoll();

		// The safe cannon's object may have been turned off since it was entered, so it is
		// reactivated before entering.
		if (!lastSafeCannon.ActualTransform.gameObject.activeInHierarchy)
		{
			lastSafeCannon.ActualTransform.gameObject.SetActive(true);
		}
		lastSafeCannon.Enter(BulletBoy);
		
		PowerUpManager.Instance.CheckpointReset();
		PowerUpManager.instance.ReActivateAbilities();

		PowerUpManager.Instance.SlowMo.CheckpointReset();
		
		if (ComboManager.HasInstance())
		{
			ComboManager.Instance.CheckpointReset();
		}
		
		SceneTicker.Ticker.DoReviveReset();

		InGameMusicFilter();
		Gui2.Instance.PauseView.Show();
		nearEnd = nearestEnd = false;


		Gui2.Instance.FadeView.HideAnimated();

		if (!Gui2.Instance.CounterView.Visible)
		{
			Gui2.Instance.CounterView.ShowAnimated();
		}

		if (GameVars.CoinsEnabled)
		{
			Gui2.Instance.CoinCounterView.ShowAnimated();
		}

		BBInput.Instance.enabled = false;

		if (Wall != null)
		{
			// The wall stays stopped until HandleOnCannonFired starts it on the next shot.
			Wall.MoveBack();
			Wall.StopMoving();
		}

		while (!Scenes[currentScene].VisibleSections.Contains(lastSafeCannonSectionInstance))
		{
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		
		MainAudio.PlaySound("SFX Revive");

		var cannonRend = lastSafeCannon.GetComponentInChildren<Renderer>();

		float now = GameTime.FixedTime;
		// Waits until the cannon is rendered, or at most 0.5 s when it is not seen or has no
		// renderer.
		while ((cannonRend == null || !cannonRend.isVisible) 
			&& GameTime.FixedTime - now < 0.5f)
			yield return TickerWait.ForUpdate(TickerPriority.First);
		
		BBInput.Instance.enabled = true;
	}

}
