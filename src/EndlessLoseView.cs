/*
 * Extends the lose screen for endless runs with a leaderboard, Facebook login and invites, and an
 * animated score breakdown. On start it takes over the ad replay view's retry buttons and
 * containers and wires the login and invite actions. Showing it resets the leaderboard panels and,
 * when a video is available, shows the ad replay offer. It then clears the score texts and submits
 * the total score to two leaderboards. Messages from the playing sequence drive the score count,
 * which pauses the sequence until counting finishes.
 */
using LeTai.Asset.TranslucentImage;
using UnityEngine;

public class EndlessLoseView : LoseView {
    public Gui2View LoginView;
    public Gui2View CheckLeaderboardView;
    public LeaderboardView LeaderboardView;
    public Gui2Button FacebookLoginButton;
    public Gui2Button[] FacebookInviteButton;

    public GameObject ScoreCount;
    public TMPro.TextMeshPro[] ScoreCountTitle;
    public TMPro.TextMeshPro[] ScoreCountValue;
    public TMPro.TextMeshPro ScoreCountTotal;
    public Animation ScoreCountTotalAnimation;

    protected override void Start() {
        base.Start();

        // The retry fields inherited from LoseView point at the ad replay view's own buttons and
        // containers, so that view's controls act as the retry controls.
        RetryBouncyButton = Gui2.Instance.EndlessAdReplayView.BounceButton;
        RetryDrillButton  = Gui2.Instance.EndlessAdReplayView.DrillButton;
        RetryDrillContainer = Gui2.Instance.EndlessAdReplayView.DrillContainer;
        RetryBouncyContainer = Gui2.Instance.EndlessAdReplayView.BounceContainer;

        FacebookLoginButton.Click = () => {
            this.LoginView.HideAnimated();
            this.LeaderboardView.ShowAnimatedWithScore(Runner.Instance.ScoreCount.GetTotalScore());
        };

        // If the leaderboard login fails, the leaderboard closes and the login view is shown
        // again.
        this.LeaderboardView.LoginFailed += () => {
            this.LeaderboardView.HideAnimated();
            LoginView.ShowAnimated();
        };

        for (int i = 0; i < FacebookInviteButton.Length; i += 1)
        {
            FacebookInviteButton[i].Click += () => {
                RunCoroutine(SocialBB.Face.Instance.FacebookInvite());
            };
        }
        // The login view starts inactive; in this class it is shown only after a failed
        // leaderboard login.
        LoginView.gameObject.SetActive(false);
    }

    public override void ShowAnimated() {
        this.LeaderboardView.Hide();
        LoginView.Hide();
        CheckLeaderboardView.Hide();
        base.ShowAnimated();

        // The ad replay offer appears only when SupersonicManager reports a video available.
        if (SupersonicManager.Instance.VRAvailable) {
            Gui2.Instance.EndlessAdReplayView.ShowAnimated();
        }

        ClearScoreCount();

        SocialBB.Leaderboard.SaveScore(global::LeaderboardView.GetCurrentLevelName(), Runner.Instance.ScoreCount.GetTotalScore());
        KongregateWebAPI.SubmitHighScore(global::LeaderboardView.GetCurrentLevelName(), Runner.Instance.ScoreCount.GetTotalScore());
    }
    public override void HideAnimated() {
        base.HideAnimated();

        if (Gui2.Instance.EndlessAdReplayView.Visible)
            Gui2.Instance.EndlessAdReplayView.HideAnimated();

        CheckLeaderboardView.HideAnimated();
    }

    void ClearScoreCount() {
        // ScoreCountValue is indexed with the same loop, so it needs at least as many entries as
        // ScoreCountTitle.
        for (int i = 0; i < ScoreCountTitle.Length; i++) {
            ScoreCountTitle[i].text = string.Empty;
            ScoreCountValue[i].text = string.Empty;
        }
        ScoreCountTotal.text = string.Empty;
    }

    public override void Message(string message) {
        switch (message) {
            case "ScoreCount":
                if (Runner.HasInstance()) {
                    // The sequence is paused before counting, and ResumeCurrentSequence is passed
                    // as the routine's callback so it continues afterwards. Without a Runner the
                    // message is ignored and the sequence keeps playing.
                    PauseCurrentSequence();
                    RunCoroutine(Runner.Instance.ScoreCount.ScoreCountRoutine(ScoreCount, ScoreCountTitle, ScoreCountValue, ScoreCountTotal, ScoreCountTotalAnimation, ResumeCurrentSequence));
                }
                break;
            case "ShowLeaderboard":
                // Skipped in the GUI test scene.
                if (!Gui2.Instance.TestingGuiScene) {
                    var score = Runner.Instance.ScoreCount.GetTotalScore();
                    CheckLeaderboardView.ShowAnimated();
                }
                break;
        }
    }
}
