/*
 * Drives the statue-tree menu shown between runs. On start it reads every level's save record and
 * shows the statue pieces already grabbed. It then picks at most one follow-up: a piece reward,
 * the end-game view, a character unlock, or the rate prompt with a camera move. Restart is the
 * central pass. StatueAnimation and ShowUnlockCharacter are coroutines that wait on GUI button
 * callbacks and then hand back to MoveCameraToCurrentLevels and ShowTreeGui. While active, the
 * menu also polls the web API's user id every half second and restarts itself when that id
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class RunnerMenu : SingletonMonoBehaviour<RunnerMenu>
{
    /// <summary>
    /// Values are stored as their int in RunnerSaveGame.SelectedMenuScreen, so reordering them
    /// changes what saved data means.
    /// </summary>
    public enum Screen {Levels,Events}

    public GameObject StatuesParent;
    public Camera CameraEndGame;
    public ParticleSystem EndGameParticles;
    public Camera CameraEndless;
    public EndlessButtonsView EndlessButtons;
    public LevelButtons LevelButtons;
    public LevelButtons EventLevelButtons;
    public Camera EventCamera;
    public Camera EventCamera2;

    /// <summary>
    /// Filled in Restart from StatuesParent's children and indexed by RunnerLevel.Statue, so the
    /// child order must match the statue numbers in the level data.
    /// </summary>
    private List<RunnerStatue> Statues;

    /// <summary>
    /// Child object names of statue pieces, indexed by RunnerLevel.Part. Part 0 maps to "Part1",
    /// and a part value of 15 or more would be out of range.
    /// </summary>
    static public string[] partNames = new string[] { "Part1", "Part2", "Part3", "Part4", "Part5", "Part6", "Part7", "Part8", "Part9", "Part10", "Part11", "Part12", "Part13", "Part14", "Part15" };

    /// <summary>
    /// Nothing is held on the object: every get and set goes through RunnerSaveGame, so the choice
    /// persists across restarts, and ShowTreeGui can reset it.
    /// </summary>
    public Screen CurrentScreen {
        get {return (Screen)RunnerSaveGame.SelectedMenuScreen;}
        set {RunnerSaveGame.SelectedMenuScreen = (int)value;}
    }

    /// <summary>
    /// True when any of the four modal views is visible. False while no Gui2 instance exists.
    /// </summary>
    public bool GuiOnTop {
        get {return Gui2.HasInstance() && (Gui2.Instance.BackButtonView.Visible||Gui2.Instance.CompleteStatueView.Visible||Gui2.Instance.OpenChestView.Visible||Gui2.Instance.CharacterUnlockView.Visible);}
    }

    protected override void Awake()
    {
        base.Awake();

        CreateMainAudio();
    }

    protected override void Start()
    {
        // Restart does the whole menu setup. The user-id poll also calls it again when the account
        // changes.
        Restart();

        Debug.Log("System Memory Size: " + SystemInfo.systemMemorySize);
        // On slow devices, every particle system under the menu's parent is turned off, including
        // inactive ones.
        if (Performance.IsSlowDevice) {
            foreach (var particleSystem in transform.parent.GetComponentsInChildren<ParticleSystem>(true)) {
                particleSystem.gameObject.SetActive(false);
            }
        }

        StatueMeshes.Instance.LocalizePartNames();
    }

    public void Restart()
    {
        RunnerSaveGame.EnableSave = true;

        if (ElderIntro.HasInstance()) ElderIntro.Instance.Reset();

        // The root is re-activated first because GetComponentsInChildren below skips inactive
        // objects by default.
        transform.parent.gameObject.SetActive(true);

        Statues = StatuesParent.GetComponentsInChildren<RunnerStatue>().ToList();

        // Wrapped in Gui2.RunOnInstance because both steps use Gui2.Instance, which GuiOnTop also
        // treats as possibly absent.
        Gui2.RunOnInstance(this, delegate() {
            ShowTreeGui();
            Gui2.Instance.MainCamera = RunnerMenuCamera.Instance.GetComponent<Camera>();
        });

        RunnerLevel newCompletedLevel = null;

        Component selectedPart = null;
        RunnerLevel selectedPartLevel = null;
        
        // First pass over the main levels. A completed level whose piece is grabbed but not yet
        // shown becomes the piece to animate. If several qualify, the last in level order wins and
        // the earlier ones are simply shown. Flags are saved at once, so each reward plays only
        // once.
        for (int i=0; i<RunnerLevels.LevelCount; i++) {
            RunnerLevel level = RunnerLevels.GetLevel(i);
            RunnerLevelSave levelSave = RunnerSaveGame.GetLevel(level.Index);
            Component part = GameObjectExtension.FindChild(Statues[level.Statue].transform, partNames[level.Part]);
            if (levelSave.Completed && levelSave.PieceGrabbed && !levelSave.PieceChecked) {
                // A piece picked before is shown now, as it no longer animates.
                if (selectedPart != null) EnablePartRenderers(selectedPart, true);
                selectedPart = part;
                selectedPartLevel = level;
                levelSave.PieceChecked = true;
                RunnerSaveGame.SaveLevel(levelSave);
            }
            // Each level completed since the last visit is marked as seen. If several are, the
            // last in level order becomes newCompletedLevel, which decides the follow-up below.
            if (levelSave.Completed && !levelSave.CompletedChecked) {
                levelSave.CompletedChecked = true;
                RunnerSaveGame.SaveLevel(levelSave);
                newCompletedLevel = level;
            }
            // Grabbed pieces are shown, except the selected one, which stays hidden until
            // StatueAnimation reveals it. Example: if levels 3 and 5 are both newly grabbed, level
            // 3's piece is hidden here and then re-enabled at level 5's turn, while level 5's
            // piece stays hidden.
            if (part != null)
                EnablePartRenderers(part, levelSave.PieceGrabbed && part != selectedPart);
        }

        // Second pass: each statue whose pieces are all grabbed and already shown gets its
        // achievement and is posed at the end of its End clip.
        for (int i=0; i<Statues.Count; i++) {
            bool allGrabbed = true;
            List<RunnerLevel> levels = RunnerLevels.GetLevelsForStatue(i);
            for (int j=0; j<levels.Count; j++) {
                RunnerLevelSave levelSave = RunnerSaveGame.GetLevel(levels[j].Index);
                // Requires PieceChecked as well and leaves out the piece picked above (already
                // marked checked), so a statue whose last piece is about to animate is not snapped
                // to its end pose before the reward plays.
                allGrabbed = allGrabbed && levelSave.PieceGrabbed && levelSave.PieceChecked && levels[j] != selectedPartLevel;
            }
            if (allGrabbed) {
                // Statue numbers passed to achievements are 1-based.
                SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.CompleteStatue(i+1);

                // Show statue complete straight away is all pieces are grabbed
                Animation statueAnim = Statues[i].gameObject.GetComponentInChildren<Animation>();
                if (statueAnim != null) {
                    AnimationClip statueEndAnim = statueAnim.GetClip("End");
                    if (statueEndAnim != null)
                        statueEndAnim.SampleAnimation(statueAnim.gameObject, statueEndAnim.length);
                }
            }
        }

        // Event saves are looked up by resource name and by position within the event. A
        // completion found here replaces one from the main levels as newCompletedLevel.
        if (GameVars.HasEvent) {
            List<RunnerLevel> eventLevels = RunnerLevels.GetLevelsForResource(GameVars.CurrentEvent);
            for (int j=0; j<eventLevels.Count; j++) {
                RunnerLevel level = eventLevels[j];
                RunnerLevelSave levelSave = RunnerSaveGame.GetLevel(level.LoadResource, j);
                if (levelSave.Completed && !levelSave.CompletedChecked) {
                    levelSave.CompletedChecked = true;
                    RunnerSaveGame.SaveLevel(levelSave);
                    newCompletedLevel = level;
                }
            }
        }

        // Only one follow-up runs, in this priority: piece reward, end game, character unlock,
        // then the rate prompt with a camera move. Level 0's piece goes to ElderIntro instead of
        // StatueAnimation, and nothing plays if no ElderIntro exists.
        if (selectedPart != null) {
            if (selectedPartLevel.Index == 0) {
                if (ElderIntro.HasInstance())
                    ElderIntro.Instance.Run(selectedPartLevel, selectedPart);
            } else {
                RunCoroutine(StatueAnimation(selectedPartLevel, selectedPart, newCompletedLevel));
            }
        } else if (newCompletedLevel != null && string.IsNullOrEmpty(newCompletedLevel.LoadResource) && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
            ShowEndGame();
        } else if (newCompletedLevel != null && !string.IsNullOrEmpty(newCompletedLevel.UnlockCharacter)) {
            RunCoroutine(ShowUnlockCharacter(newCompletedLevel.UnlockCharacter));
        } else {
            ShowRateUs(newCompletedLevel);
            MoveCameraToCurrentLevels(false);
        }

        UpdateLevelButtons(LevelButtons);
        UpdateLevelButtons(EventLevelButtons);

        MainAudio.FadeIn("musicFadeVolume", 0.3f);
        RunnerMenuCamera.Instance.Restart();

        EndlessButtons.Setup();

        // Stops any earlier user-id poll and starts a new one.
        PollKongregateUser();
    }

    public void UpdateLevelButtons(LevelButtons levelButtons)
    {
        // A null set is skipped, so either button field may be left unassigned.
        if (levelButtons == null) return;
        for (int i=0; i<levelButtons.Buttons.Length; i++) {
            Gui2LevelButton button = levelButtons.Buttons[i];
            button.Setup();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears the handler set by StatueAnimation, which captures this menu and a statue.
        if (Gui2.HasInstance()) Gui2.Instance.CompleteStatueView.ContinueButton.Click = null;
    }

    public void SelectLevel(string levelResource, int levelIndex)
    {
        RunnerLevel level = RunnerLevels.GetLevel(levelResource, levelIndex);
        // If the level's first scene is still downloading, the downloading view is shown and the
        // level view opens from its success callback. Otherwise, or with no downloader, it opens
        // at once.
        if (AssetBundlesDownloader.Instance != null) {
            DownloadBundleStatus downloadStatus = AssetBundlesDownloader.Instance.DownloadScene(level.Scenes[0].Name);
            if (downloadStatus != null && downloadStatus.AssetBundle == null) {
                Gui2.Instance.DownloadingView.DownloadSuccess = delegate() {
                    // The callback removes itself, so a later download does not reopen this level.
                    Gui2.Instance.DownloadingView.DownloadSuccess = null;
                    ShowLevelView(levelResource, levelIndex);
                };
                Gui2.Instance.DownloadingView.ShowAnimated(downloadStatus);
                HideTreeGui();
                return;
            }
        }
        ShowLevelView(levelResource, levelIndex);
    }

    public void ShowLevelView(string levelResource, int levelIndex)
    {
        RunnerLevel level = RunnerLevels.GetLevel(levelResource, levelIndex);
        Gui2.Instance.LevelView.ShowWithLevel(level);
        HideTreeGui();
        // Stored 1-based; MoveCameraToCurrentLevels subtracts one.
        RunnerSaveGame.SelectedLevelNumber = levelIndex + 1;
        // Replacing the handler each time means Play always starts the level shown last.
        Gui2.Instance.LevelView.PlayButton.Click = delegate() {
            PlayLevel(levelResource, levelIndex);
        };
    }

    public void MoveCameraToCurrentLevels(bool animated = true)
    {
        Gui2.RunOnInstance(this, delegate() {
            if (CurrentScreen == Screen.Events && Gui2.Instance.EventButtonView != null && GameVars.HasEvent) {
                Gui2.Instance.EventButtonView.ShowEvents(animated);
            } else {
                int selectedLevelIndex = RunnerSaveGame.SelectedLevelNumber - 1;
                // Clamped from above only. Example: with 10 levels, a saved 12 gives index 11,
                // clamped to 9. A null level from GetLevel skips the move.
                if (selectedLevelIndex >= RunnerLevels.LevelCount) selectedLevelIndex = RunnerLevels.LevelCount - 1;
                RunnerLevel selectedLevel = RunnerLevels.GetLevel(selectedLevelIndex);
                if (selectedLevel != null) {
                    // Each statue needs a child named CameraLevels that holds a Camera.
                    Component cameraT = GameObjectExtension.FindChild(Statues[selectedLevel.Statue].transform, "CameraLevels");
                    RunnerMenuCamera.Instance.MoveBackTo(cameraT.GetComponent<Camera>(), animated);
                }
            }
        });
    }

    public void HideTreeGui()
    {
        Gui2.Instance.SettingsView.Hide();
        Gui2.Instance.CurrencyCounterView.HideAnimated();
        Gui2.Instance.PowerUpStoreButtonView.Hide();
        Gui2.Instance.EndlessButtonView.HideAnimated();
        if (GameVars.HasEvent && Gui2.Instance.EventButtonView != null)
            Gui2.Instance.EventButtonView.HideAnimated();
        Gui2.Instance.LevelsButtonView.HideAnimated();
    }

    public void ShowTreeGui()
    {
        // An Events screen saved while an event ran falls back to Levels once no event is active.
        if (!GameVars.HasEvent && CurrentScreen == Screen.Events)
            CurrentScreen = Screen.Levels;

        Gui2.Instance.SettingsView.ShowAnimated();
        if (GameVars.CoinsEnabled) {
            Gui2.Instance.CurrencyCounterView.ShowAnimated();
            Gui2.Instance.PowerUpStoreButtonView.Show();
            // The event button is offered only on the Levels screen, and only when coins are
            // enabled.
            if (GameVars.HasEvent && CurrentScreen == Screen.Levels && Gui2.Instance.EventButtonView != null)
                Gui2.Instance.EventButtonView.ShowAnimated();
        }
        // The button shown is the one that switches to the other screen.
        if (CurrentScreen == Screen.Levels)
            Gui2.Instance.EndlessButtonView.ShowAnimated();
        else
            Gui2.Instance.LevelsButtonView.ShowAnimated();

        // The Christmas tutorial runs only after the power-up store intro, and only once the
        // endless tutorial is done or endless is off; it is marked complete when it runs, so it
        // is offered once.
        if (GameVars.CurrentEvent == "eventChristmas.yaml" && !RunnerSaveGame.ChristmasTutorialComplete && RunnerSaveGame.PowerUpStoreIntroComplete) {
            if (RunnerSaveGame.EndlessTutorialComplete || !GameVars.EndlessEnabled) {
                RunCoroutine(Gui2.Instance.EventTutorialView.ShowTutorial());
                RunnerSaveGame.ChristmasTutorialComplete = true;
            }
        }

        Gui2.Instance.EndlessTutorialView.DoTutorial();

        // These unlocks are repeated every time the tree GUI is shown.
        if (GameVars.EndlessCityEnabled) SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.UnlockEndlessCity();
        if (GameVars.EndlessJunkEnabled) SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.UnlockEndlessWreck();
        if (GameVars.EndlessRuinsEnabled) SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.UnlockEndlessRuins();
        if (GameVars.EndlessMinesEnabled) SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.UnlockEndlessMines();
    }

    /// <summary>
    /// Coroutine for a newly grabbed piece. Camera drag stays off for the whole sequence and is
    /// turned back on one update after its last step.
    /// </summary>
    public System.Collections.IEnumerator StatueAnimation(RunnerLevel partLevel, Component part, RunnerLevel newCompletedLevel, bool animateCloseup = false)
    {
        RunnerMenuCamera.Instance.EnableDrag = false;

        RunnerStatue statue = Statues[partLevel.Statue];

        Component closeup = GameObjectExtension.FindChild(statue.transform, "CameraCloseup");
        RunnerMenuCamera.Instance.CloseUpTo(closeup.GetComponent<Camera>(), animateCloseup);

        // Set by the chest view's Next button. The loop below checks it every update, so the
        // sequence waits until the button is pressed.
        bool openChestFinished = false;
        Gui2.RunOnInstance(this, delegate() {
            Gui2.Instance.LevelView.Hide();
            HideTreeGui();
            Gui2.Instance.OpenChestView.ShowAnimated(partLevel.Statue, partLevel.Part);
            Gui2.Instance.OpenChestView.NextButton.Click = delegate() {
                openChestFinished = true;
            };
        });
        while (!openChestFinished) yield return TickerWait.ForUpdate();

        Gui2.Instance.OpenChestView.HideAnimated();

        // Unlike Restart, this checks only PieceGrabbed, so the piece animating now counts towards
        // a complete statue.
        bool completeStatue = true;
        List<RunnerLevel> levels = RunnerLevels.GetLevelsForStatue(partLevel.Statue);
        for (int j=0; j<levels.Count; j++) {
            RunnerLevelSave levelSave = RunnerSaveGame.GetLevel(levels[j].Index);
            completeStatue = completeStatue && levelSave.PieceGrabbed;
        }

        // The piece is hidden for 0.3 seconds and shown again just before its animation plays.
        EnablePartRenderers(part, false);
        yield return TickerWait.ForSeconds(0.3f);
        EnablePartRenderers(part, true);
        MainAudio.PlaySound("SFX Map New Part");

        statue.transform.PlayAnimation(part.name);

        if (completeStatue) {
            SingletonMonoBehaviour<Achievements.AchievementManager>.Instance.CompleteStatue(partLevel.Statue + 1);

            // Handler chain: Continue on the complete view shows the coin reward, and that view's
            // Continue grants the coins and ends with the end game or the tree GUI. The complete
            // view itself appears only after the piece animation.
            Gui2.Instance.CompleteStatueView.ContinueButton.Click = delegate() {

                Gui2.Instance.CompleteStatueView.HideAnimated();
                Gui2.Instance.CompleteStatueRewardView.ShowAnimated();
                Gui2.Instance.CompleteStatueRewardView.CoinsText.text = I2.Loc.ScriptLocalization.CoinsQuantity
                    .Replace("{Coins}", GameVars.CoinsPerCompleteStatue.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture));

                Gui2.Instance.CompleteStatueRewardView.ContinueButton.Click = delegate() {
                    Gui2.Instance.CompleteStatueRewardView.HideAnimated();
                    Gui2.Instance.CoinCounterView.IncrementCoins(GameVars.CoinsPerCompleteStatue, true);
                    statue.RunCompleteSequenceOutro();
                    if (newCompletedLevel != null && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
                        ShowEndGame();
                    } else {
                        ShowRateUs(newCompletedLevel);
                        MoveCameraToCurrentLevels();
                        ShowTreeGui();
                    }
                };
            };
        }
        // Waits for the statue's first Animation before the End pose plays.
        yield return TickerWait.ForAnimation(statue.GetComponentInChildren<Animation>());

        if (completeStatue) {
            statue.transform.PlayAnimation("End");
            Gui2.Instance.CompleteStatueView.ShowAnimated();

            statue.RunCompleteSequence();
            
            yield return TickerWait.ForAnimation(statue.GetComponentInChildren<Animation>());
        }

        // With a complete statue, the follow-up runs from the reward handler instead, so only one
        // path shows the end game or the tree GUI.
        if (!completeStatue) {
            if (newCompletedLevel != null && newCompletedLevel.Index == RunnerLevels.LevelCount - 1) {
                ShowEndGame();
            } else {
                ShowRateUs(newCompletedLevel);
                MoveCameraToCurrentLevels();
                ShowTreeGui();
            }
        }

        yield return TickerWait.ForUpdate();
        RunnerMenuCamera.Instance.EnableDrag = true;
    }

    public System.Collections.IEnumerator ShowUnlockCharacter(string character)
    {
        if (!RunnerSaveGame.CharacterOwned(character)) {

            bool finished = false;

            // The character is marked owned before the view shows, so a later call for an owned
            // character goes straight to the camera move and tree GUI.
            RunnerSaveGame.SetCharacterOwned(character, true);

            Gui2.RunOnInstance(this, delegate() {
                Gui2.Instance.LevelView.Hide();
                HideTreeGui();
                Gui2.Instance.CharacterUnlockView.ShowAnimated();
                Gui2.Instance.CharacterUnlockView.NextButton.Click = delegate() {
                    finished = true;
                };
            });
            while (!finished) yield return TickerWait.ForUpdate();

            Gui2.Instance.CharacterUnlockView.HideAnimated();
            MoveCameraToCurrentLevels();
            ShowTreeGui();
            yield return TickerWait.ForUpdate();

            // Character select opens one update after the tree GUI is back.
            Gui2.Instance.CharacterSelectView.ShowAnimated(character);
        } else {
            Gui2.RunOnInstance(this, delegate() {
                MoveCameraToCurrentLevels();
                ShowTreeGui();
            });
        }
    }

    private void ShowRateUs(RunnerLevel newCompletedLevel)
    {
        // The prompt shows only when the new completion is the first entry of RunnerLevels.Statues
        // for its statue and is not level 0. Any error is logged and ignored.
        if (newCompletedLevel == null) return;

        try {
            if (RunnerLevels.Statues[newCompletedLevel.Statue].First().Index == newCompletedLevel.Index && newCompletedLevel.Index != 0)
                Gui2.Instance.RateUsMessageView.ShowAnimated();
        } catch (Exception e) {
            Debug.LogError("ShowRateUs error: " + e);
        }
    }

    private void ShowEndGame()
    {
        RunnerMenuCamera.Instance.CloseUpTo(CameraEndGame, true, 2);
        Gui2.RunOnInstance(this, delegate() {
            HideTreeGui();

            Gui2.Instance.EndGameView.ShowWithDelay();
        });
    }

    public void PlayLevel(string levelResource, int levelIndex)
    {
        Gui2.Instance.LevelView.HideAnimated();
        // The target level is handed over through Runner's static fields before the loading screen
        // starts.
        Runner.NextLoadResource = levelResource;
        Runner.NextLoadLevel = levelIndex;
        MainAudio.FadeOut("musicFadeVolume", 0.3f);
        LoadingScreen.Instance.LoadGameLevel();
    }

    static void EnablePartRenderers(Component part, bool enabled)
    {
        // Covers the part and its active children; inactive children are left out by default.
        foreach (var renderer in part.GetComponentsInChildren<Renderer>()) {
            renderer.enabled = enabled;
        }
    }

    // Button listeners

    public void StatueCloseup(Transform t)
    {
        
    }

    public void ShowLevels()
    {
        // On the events screen, the event view handles going back. Otherwise the camera moves
        // back, and the endless button appears half a second later.
        if (CurrentScreen == Screen.Events && GameVars.HasEvent) {
            Gui2.Instance.EventButtonView.Back();
        } else {
            Gui2.Instance.LevelsButtonView.HideAnimated();
            RunnerMenuCamera.Instance.MoveBack();
            RunWithDelay(Gui2.Instance.EndlessButtonView.ShowAnimated, 0.5f);
        }
    }

    public void ShowEndless()
    {
        // Refreshes the endless buttons, closes up on the endless camera and shows the levels
        // button half a second later.
        EndlessButtons.Setup();
        Gui2.Instance.EndlessButtonView.HideAnimated();
        RunnerMenuCamera.Instance.CloseUpTo(CameraEndless, true);
        RunWithDelay(Gui2.Instance.LevelsButtonView.ShowAnimated, 0.5f);
    }

    /// <summary>
    /// Held so the poll method can stop the previous loop before starting another.
    /// </summary>
    private System.Collections.IEnumerator pollKongregateUserIdCoroutine = null;
    private void PollKongregateUser()
    {
        if (pollKongregateUserIdCoroutine != null) HaltCoroutine(pollKongregateUserIdCoroutine);
        RunCoroutine(pollKongregateUserIdCoroutine = PollKongregateUserCoroutine());
    }

    private System.Collections.IEnumerator PollKongregateUserCoroutine()
    {
        // Does nothing unless the web API exists and has loaded. The save is written locally once
        // before polling starts.
        if (!KongregateWebAPI.HasInstance() || !KongregateWebAPI.Instance.Loaded) yield break;

        SaveGameBehaviour.SaveLocal();
        // Every half second while the menu is active, the user id is requested again. The id
        // before the request is captured so the callback can spot a change. On a change, the save
        // is cleared, reloaded locally and saved, and the menu restarts, which also replaces this
        // poll.
        while (gameObject.activeInHierarchy) {
            string currentUserId = KongregateWebAPI.Instance.UserId;
            KongregateWebAPI.Instance.GetUserIdAndAuthToken(delegate {
                if (KongregateWebAPI.Instance.UserId != currentUserId) {
                    Debug.Log("UserId changed from " + currentUserId + " to " + KongregateWebAPI.Instance.UserId);
                    RunnerSaveGame.ClearWithoutSave();
                    SaveGameBehaviour.LoadLocal();
                    SaveGameBehaviour.SaveLocal();
                    if (gameObject.activeInHierarchy) Restart();
                }
            });
            yield return TickerWait.ForSeconds(0.5f);
        }
    }
}
