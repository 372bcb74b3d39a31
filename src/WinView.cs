/*
 * Runs the level-complete screen. ShowAnimated saves the score under "level_" plus the level set
 * by SetLevelComplete, clears the score rows and plays an intro sequence. The sequence reports
 * back through Message: "ScoreCount" pauses it while the score-count coroutine fills the rows,
 * then resumes it. "Coins" refreshes the coin total, and "Wait" restores normal speed and pauses
 * until HideAnimated resumes. Skip speeds the tally up tenfold, and a Facebook login loads and
 * lists the level leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using SocialBB;
using TMPro;

public class WinView : Gui2View 
{
    public Gui2Button NextLevelButton;
    public Gui2Button ReplayButton;
    public Gui2Button SkipButton;
    public Gui2Button FacebookLoginButton;

    public GameObject ScoreCount;
    public TextMeshPro[] ScoreCountTitle;
    public TextMeshPro[] ScoreCountValue;

    public TextMeshPro ScoreCountTotal;
    public Animation ScoreCountTotalAnimation;

    public TextMeshPro CoinsText;
    public TextMeshPro LevelCompleteText;
    public TextMeshPro Leaderboard;
    /// <summary>
    /// Stays at -1 until SetLevelComplete runs, so that call must come before ShowAnimated for
    /// scores to be keyed to the right level.
    /// </summary>
    private int currentLevel = -1;

    /// <summary>
    /// Set by HideAnimated, so a "Wait" message that arrives afterwards no longer pauses the
    /// sequence.
    /// </summary>
    private bool hide = false;

    protected override void Start()
    {
        base.Start();

        SkipButton.Click = delegate {
            // It's mainly used to skip many coints being added on the screen
            GameTime.Slow(10, SlowMoPriority.Highest);
        };

        FacebookLoginButton.Click = delegate {
			RunCoroutine(facebookLogin());
		};
	}

    IEnumerator facebookLogin() {
        // The button is hidden only if the state ends as LoggedIn, so a failed login leaves it
        // visible for another try.
        yield return TickerWait.ForCoroutine(RunCoroutine(SocialBB.Face.Instance.Login()));
        if (SocialBB.Face.Instance.State == SocialBB.Face.ApiState.LoggedIn) {
            ShowLeaderBoard();
            FacebookLoginButton.gameObject.SetActive(false);
        }
    }

    public void ShowLeaderBoard() {
        RunCoroutine(showLeaderBoardCoroutine());
    }

    public IEnumerator showLeaderBoardCoroutine() {
        SocialBB.Leaderboard.SendAndGetLeaderboard getLeaderboard = new SocialBB.Leaderboard.SendAndGetLeaderboard("level_" + currentLevel, Runner.Instance.ScoreCount.GetTotalScore());
        // Yielding the request waits for it to finish before its list is read; each entry becomes
        // one line of name and points.
        yield return getLeaderboard;
        string leaderboardText = "";
        foreach (PlayerScore score in getLeaderboard.leaderboard)
        {
            leaderboardText += score.playername + " " + score.points + "\n";
        }
        Leaderboard.gameObject.SetActive(true);
        Leaderboard.text = leaderboardText;
    }

	public override void ShowAnimated()
	{
		if (Application.isEditor && Application.loadedLevelName == "GuiScene")
		{
			// Only in the editor's GuiScene, six combo rows for 2 to 7 are added with scores i*i,
			// which are 4, 9, 16, 25, 36 and 49.
			for (int i = 2; i <= 7; ++i)
			{
				Runner.Instance.ScoreCount.AddScoreCount(
					ScriptLocalization.ComboQuantity.Replace("{Combo}", i.ToString()), 
					i * i);
			}
		}
        Leaderboard.gameObject.SetActive(false);

        SocialBB.Leaderboard.SaveScore("level_" + currentLevel, Runner.Instance.ScoreCount.GetTotalScore());

        FacebookLoginButton.gameObject.SetActive(false);

        hide = false;

		CoinsText.text = Runner.Instance.ScoreCount.StartScore.ToString("N0", LocalizationManager.CurrentCulture);

		Show();

        ClearScoreCount();
		Play(GameVars.CoinsEnabled ? "Intro" : "IntroNoCoins");
	}

	public override void HideAnimated()
	{
		// Touch is disabled and the paused sequence is resumed; because hide is now true, the next
		// "Wait" does not pause it again.
		hide = true;
		TouchEnabled = false;
        ResumeCurrentSequence();
	}

    void ClearScoreCount() {
        // Both arrays are indexed by ScoreCountTitle's length, so ScoreCountValue must be at least
        // as long.
        for(int i = 0; i<ScoreCountTitle.Length; i++) {
            ScoreCountTitle[i].text = string.Empty;
            ScoreCountValue[i].text = string.Empty;
        }
        ScoreCountTotal.text = string.Empty;
    }

	public override void Message(string message)
	{
		if (message == "ScoreCount")
		{
            PauseCurrentSequence();
            RunCoroutine(Runner.Instance.ScoreCount.ScoreCountRoutine(
                ScoreCount, 
                ScoreCountTitle, 
                ScoreCountValue,
                ScoreCountTotal,
                ScoreCountTotalAnimation,
                ResumeCurrentSequence));
        }
		else if (message == "Wait")
		{
			// Undoes the Skip button's tenfold speed before the sequence is paused.
			GameTime.NormalSpeedAll();
			if (!hide)
				PauseCurrentSequence();
		}
		else if (message == "Coins")
		{
			CoinsText.text = RunnerSaveGame.TotalCoins.ToString("N0", LocalizationManager.CurrentCulture);
		}
	}

    public void SetLevelComplete(int level)
    {
        currentLevel = level;
        LevelCompleteText.text = ScriptLocalization.LevelComplete.Replace("{Level}", level.ToString());
    }

    public void SetPieceName(string pieceName) {
    }
}
