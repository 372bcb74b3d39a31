/*
 * Runs scene transitions behind an animated loading view. Each public Load method passes
 * LoadLevelCoroutine a scene reference and a callback. The coroutine records the reference and
 * start time in static fields, shows the loading view and waits until its animation stops playing.
 * It then hides the rest of the GUI, enables saving, runs the callback that switches or reuses
 * content, and starts the fade-out. Because the timing fields are static they outlast the scene,
 * so the next instance's Start can log how long the load took.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadingScreen : AutoDestroySingleton<LoadingScreen>
{
    private Runner currentRunner;
    private RunnerMenu menu;

    public bool FadeOutOnStart = true;

    private static string loadLevelReference = string.Empty;
    private static DateTime loadStart = DateTime.MinValue;

    protected override void Start()
    {
        if (FadeOutOnStart)
        {
            // MinValue means no load has gone through this class yet, such as at first launch, so
            // nothing is logged.
            if (loadStart != DateTime.MinValue)
            {
                Debug.Log(loadLevelReference + " load time: " + (DateTime.Now - loadStart));
            }
            StartCoroutine(StartFadeOut());
        }
    }

    private IEnumerator StartFadeOut()
    {
        yield return new WaitForSeconds(0.1f);
        Gui2.Instance.LoadingView.HideAnimated();
    }

    public void LoadMenu()
    {
        GlobalTicker.Run(LoadLevelCoroutine("RunnerLevelsMenu", delegate()
                {
                    // With a preloader, the running level is deactivated and its existing menu
                    // restarted, or a menu is loaded if none exists yet.
                    if (LevelPreloader.HasInstance())
                    {
                        if (LevelPreloader.Instance.CurrentRunner != null)
                        {
                            LevelPreloader.Instance.CurrentRunner.Deactivate();
                        }
                        if (LevelPreloader.Instance.CurrentMenu != null)
                        {
                            LevelPreloader.Instance.CurrentMenu.Restart();
                        }
                        else
                        {
                            LevelPreloader.Instance.LoadMenu();
                        }
                    }
                    else
                    {
                        LevelPreloader.Instance.LoadMenu();
                    }
                }));
    }

    public void LoadGameLevel()
    {
        // The reference is used only for logging: NextLoadResource when set, otherwise "Level"
        // plus the number, so level 3 gives "Level3".
        GlobalTicker.Run(LoadLevelCoroutine(Runner.NextLoadResource ?? "Level" + Runner.NextLoadLevel, delegate()
                {
                    if (LevelPreloader.Instance.CurrentMenu != null)
                    {
                        LevelPreloader.Instance.CurrentMenu.gameObject.transform.parent.gameObject.SetActive(false);
                    }
                    if (LevelPreloader.Instance.CurrentRunner != null)
                    {
                        // The scene is reloaded when the index is negative or the level's first
                        // scene differs from the loaded one. Otherwise the runner is reloaded and
                        // reactivated in place. The || short-circuits, so GetLevel is never called
                        // with a negative index.
                        if (Runner.NextLoadLevel < 0 || RunnerLevels.GetLevel(Runner.NextLoadResource, Runner.NextLoadLevel).Scenes[0].Name != LevelPreloader.Instance.CurrentRunner.Level)
                        {
                            Application.LoadLevel("RunnerLevel");
                        }
                        else
                        {
                            LevelPreloader.Instance.CurrentRunner.Load(null);
                            LevelPreloader.Instance.CurrentRunner.ActivateLevel();
                        }
                    }
                    else
                    {
                        Application.LoadLevel("RunnerLevel");
                    }
                }));
    }

    public void LoadLevel(string level)
    {
        GlobalTicker.Run(LoadLevelCoroutine(level, delegate()
                {
                    // The target is handed over through a static before the intermediate scene
                    // loads.
                    InterScene.NextLevel = level;
                    Application.LoadLevel("InterScene");
                }));
    }

    private IEnumerator LoadLevelCoroutine(string levelReference, Action toLoad)
    {
        Debug.Log("Loading " + levelReference);
        loadLevelReference = levelReference;
        loadStart = DateTime.Now;
        Gui2.Instance.LoadingView.ShowAnimated();
        // Waiting frame by frame until the show animation ends keeps the screen covered before the
        // GUI is hidden and content switches.
        while (Gui2.Instance.LoadingView.IsPlaying)
        {
            yield return TickerWait.ForUpdate();
        }
        if (Gui2.HasInstance())
        {
            Gui2.Instance.HideAllExceptLoading();
            Gui2.Instance.MainCamera = null;
        }
        RunnerSaveGame.EnableSave = true;
        toLoad();
        // Fading out here also covers the callbacks that reuse loaded objects without loading a
        // scene.
        StartCoroutine(StartFadeOut());
    }
}
