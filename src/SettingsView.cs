/*
 * Controls the settings panel. Clicking Settings or Background toggles the panel open or closed,
 * with animations and sounds. The music and sound buttons save their state to RunnerSaveGame and
 * set the matching mixer volume. Facebook login and logout run as coroutines and then swap which
 * of the two buttons is shown; this swap is also refreshed on Show, on each toggle and on resume.
 * Other buttons open the Kongregate window, or log into Google Play and then show achievements.
 */
using UnityEngine;
using System.Collections;
using SocialBB;

public class SettingsView : Gui2View
{
    public Gui2Button Settings;

    public Gui2Button Music;
    public Gui2Button Sound;

    public Gui2Button Background;

    public Gui2Button Kongregate;

    public Gui2Button FacebookLogin;
    public Gui2Button FacebookLogout;
    public Gui2Button GooglePlayLogin;

    protected override void Start()
    {
        base.Start();

        Music.Active = RunnerSaveGame.EnableMusic;
        Sound.Active = RunnerSaveGame.EnableSound;
        // The panel starts closed; Toggle flips this flag and reads it first to decide between the
        // open and close branches.
        Settings.Active = false;

        Background.Click = Toggle;
        Settings.Click = Toggle;
        Music.Click = ToggleMusic;
        Sound.Click = ToggleSound;

        // The background takes touches only while the panel is open, so a background click can
        // only close it; Toggle keeps the two flags in step.
        Background.TouchEnabled = false;

        GoToLastFrame("Intro");
        // The mixer is written on every update, so these calls apply the saved settings at
        // startup.
        UpdateMusic();
        UpdateSound();

        Kongregate.Click = delegate
                                  {
                                      KongregateAPI.GetAPI().Mobile.OpenKongregateWindow();
                                      Toggle();	
                                  };

        FacebookLogin.Click = delegate {
			RunCoroutine(DoFacebookLogin());
		};
        FacebookLogout.Click = delegate
        {
            RunCoroutine(DoFacebookLogout());
        };
        GooglePlayLogin.Click = delegate {
            GooglePlayServices.Login(delegate {
			    GooglePlayServices.ShowAchievements();
		    });
		};
    }

    void OnApplicationPause(bool paused)
    {
        // On resume from a pause, and only while the view is visible, the login buttons are
        // re-read from the Facebook state.
        if (!paused && Visible) {
            UpdateFacebookButtons();
        }
    }

    void UpdateFacebookButtons() {
        bool loggedIn = Face.Instance.State == Face.ApiState.LoggedIn;
        FacebookLogin.gameObject.SetActive(!loggedIn);
        FacebookLogout.gameObject.SetActive(loggedIn);
    }

    IEnumerator DoFacebookLogin() {
        yield return TickerWait.ForCoroutine(Face.Instance.Login());

        // After login, a global leaderboard request is created for each of these three endless
        // levels, and the request objects are discarded here.
        string[] levels = new string[] {  "endlessCity.yaml",
                                          "endlessRuins.yaml",
                                          "endlessJunk.yaml"};
        foreach (string level in levels)
        {
            new Leaderboard.GetGlobalLeaderboard(level);
        }

        UpdateFacebookButtons();
    }

    IEnumerator DoFacebookLogout() {
        yield return TickerWait.ForCoroutine(Face.Instance.Logout());
        UpdateFacebookButtons();
    }

    public override void ShowAnimated() {
        base.Show();
        Play("Intro");
    }

    public override void Show() {
        base.Show();

        UpdateFacebookButtons();
        GoToLastFrame("Intro");
    }

    /// <summary>
    /// True while the panel is open or while Gui2 reports the Settings button as being grabbed.
    /// </summary>
    public bool OpenOrPressed {
        get {
            return Settings.Active || Gui2.Instance.IsGrabbing(Settings);
        }
    }

    void Toggle() {
        UpdateFacebookButtons();

        if(Settings.Active) {
            if(Gui2.Instance.KongregateTutorialView.Visible) {
                Gui2.Instance.KongregateTutorialView.HideAnimated();
            }
            Play("CloseWeb");
            // Opening makes this view the only one that takes touches; closing clears that
            // restriction again.
            Gui2.Instance.OnlyTouchView = null;
            MainAudio.PlaySound("SFX Settings OUT");
        } else {
            Play("OpenWeb");
            Gui2.Instance.OnlyTouchView = this;

            MainAudio.PlaySound("SFX Settings IN");
        }
        // The flag flips only after the branch above has used its old value.
        Settings.Active = !Settings.Active;
        Background.TouchEnabled = Settings.Active;
    }

    void ToggleMusic() {
        Music.Active = !Music.Active;
        RunnerSaveGame.EnableMusic = Music.Active;
        UpdateMusic();
    }

    void ToggleSound() {
        Sound.Active = !Sound.Active;
        RunnerSaveGame.EnableSound = Sound.Active;
        UpdateSound();
    }

    void UpdateMusic() {
        if(Music.Active) {
            // The mixer level is 0 when music is on and -100 when it is off; UpdateSound uses the
            // same pair for the sfx parameter.
            MainAudio.Instance.Mixer.SetFloat("musicVolume", 0);
        } else {
            MainAudio.Instance.Mixer.SetFloat("musicVolume", -100);
        }
    }

    void UpdateSound() {
        if(Sound.Active) {
            MainAudio.Instance.Mixer.SetFloat("sfxVolume", 0);
        } else {
            MainAudio.Instance.Mixer.SetFloat("sfxVolume", -100);
        }
    }
}
