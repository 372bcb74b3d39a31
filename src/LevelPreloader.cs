using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XD;

/// <summary>
/// Holds the runner and menu for the current level and drives the level preload sequence.
/// </summary>
public class LevelPreloader : SingletonMonoBehaviour<LevelPreloader>
{
	private Runner currentRunner;

	public Runner CurrentRunner {
		get {
			return currentRunner;
		}
		private set {
			currentRunner = value;
			Debug.Log("Setting current runner with scene " + currentRunner.Scenes[0].Name);
		}
	}
	public RunnerMenu CurrentMenu { get; private set; }
	public bool Loading { get; private set; }

	/// <summary>
	/// Called by Unity when the GameObject starts executing. Initializes the GameObject as the current Instance.
	/// </summary>
	protected override void Awake()
	{
		// A second preloader, for example after a scene reload, removes itself so only the first
		// instance drives loading.
		if (SingletonMonoBehaviour<LevelPreloader>.instance != null)
		{
			var destroyableComponents = gameObject.GetComponents<MonoBehaviour>();

			//For Awake and onDestroy to be called in correct order we are disabling components 
			for (int i = 0; i < destroyableComponents.Length; i++)
			{
				destroyableComponents[i].enabled = false;
				Destroy(destroyableComponents[i]);// this is not working on web player
			}
			gameObject.SetActive(false);

			Destroy(gameObject); // this is working on web player

			// Returning stops the duplicate before it starts any loading coroutine.
			return;
		}

		// Init instance
		SingletonMonoBehaviour<LevelPreloader>.GetInstance();
		base.Awake();

		// the runner may be loaded before, for example when restarting
		GameObject runnerObj = GameObject.Find("Ingame/ZoneRunner");
		// An existing ZoneRunner means the level scenes are already in memory, so only the runner
		// has to be reloaded.
		if (runnerObj == null)
			StartCoroutine(LoadLevel());
		else
		{
			CurrentRunner = runnerObj.GetComponent<Runner>();
			StartCoroutine(LoadLevelFromPlay());
		}

		CurrentMenu = GameObject.FindObjectOfType<RunnerMenu>();
	}

	IEnumerator loadMenuRoutine()
	{
		// Waits one frame, because an additively loaded scene's objects can only be found on the
		// next frame.
		yield return null;
		CurrentMenu = GameObject.FindObjectOfType<RunnerMenu>();
	}

	public void LoadMenu()
	{
		Application.LoadLevelAdditive("RunnerLevelsMenu");
		StartCoroutine(loadMenuRoutine());
	}


	IEnumerator LoadLevelFromPlay()
	{
		// Load the runner
		CurrentRunner.Load(null);

		// One frame between Load and ActivateLevel lets objects created by Load initialise first.
		yield return null;

		// Make the runner active
		CurrentRunner.ActivateLevel();
	}


	/// <summary>
	/// Loads the next level scene, then activates the runner.
	/// Composed of many seperate parts to allow proper delays between scene and runner loading and activating
	/// </summary>
	/// <returns></returns>
	IEnumerator LoadLevel()
	{
		Loading = true;

		// Find which scenes data should be loaded and then prepare
		RunnerLevel levelsInfo = Runner.LoadNextLevelInfo();
		int loadLevelIndex = RunnerSaveGame.SelectedLevelNumber - 1;
		// Steps back one level at a time until level info is found; if none exists at all,
		// levelsInfo stays null and the scene loop below fails.
		while (levelsInfo == null && loadLevelIndex >= 0)
		{
			Runner.NextLoadLevel = loadLevelIndex;
			levelsInfo = Runner.LoadNextLevelInfo();
			loadLevelIndex--;
		}
		
		// Mute the audio before loading the next level
		if (SingletonMonoBehaviour<MainAudio>.HasInstance())
			SingletonMonoBehaviour<MainAudio>.Instance.Mixer.SetFloat ("masterVolume", -80);

		// Step 1: Load all scenes required, but dont init any of the objects in the scene
		for(int i = 0; i < levelsInfo.Scenes.Length; i++)
		{
			RunnerScene scene = levelsInfo.Scenes[i];
			Debug.Log("Preloading " + scene.Name);

			if (AssetBundlesDownloader.Instance != null)
			{
				// LOAD -from asset bundle
				DownloadBundleStatus status = AssetBundlesDownloader.Instance.DownloadScene(scene.Name);
			

				// Wait until its done loading
				while (status != null && status.Download != null &&status.AssetBundle == null)
				{
					// Yields every frame until the bundle arrives; a null status or null Download
					// skips the wait.
					yield return null;
				}

				// If this was successful, the status will be null else it will not be null (meaning it failed)
				if (status == null || status.AssetBundle != null)
				{
					// A failed download leaves the scene unloaded and moves on to the next one.
					scene.Load();
				}
			}
			else
			{
				scene.Load();
			}
		}

		
		// Waits one frame so the objects of the preloaded scenes exist before they are looked up.
		yield return null;

		GameObject ingame = GameObject.Find ("Ingame");
		GameObject zoneRunner = GameObject.Find ("Ingame/ZoneRunner");
		if (zoneRunner != null) {
			// Run the first step of scene loading on the ZoneRunner
			CurrentRunner = zoneRunner.GetComponent<Runner> ();
			CurrentRunner.Load (levelsInfo);
		}
		// Check if the runner is loaded with its scene and if the menu is already there
		if (CurrentMenu == null) {
			if (CurrentRunner != null)
				CurrentRunner.ActivateLevel ();
		} else if (ingame != null) {
			// When a menu is open, the level is hidden rather than activated, so it can be started
			// from the menu later.
			ingame.SetActive (false);
		}


		Loading = false;

		// Unmute the audio 
		if (SingletonMonoBehaviour<MainAudio>.HasInstance())
			SingletonMonoBehaviour<MainAudio>.Instance.Mixer.SetFloat ("masterVolume", 0);
	}

	protected override void Start()
	{
		CurrentMenu = GameObject.FindObjectOfType<RunnerMenu>();
	}
}
