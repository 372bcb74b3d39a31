/*
 * A button for one endless level, which is named by the resource file in Level. A click loads that
 * level unless Level is empty or the loading view is already showing. Setup switches the locked
 * and unlocked objects and poses the pad at the start of its open or closed clip. It also fills
 * the record, hint and unlock texts from the saved record and game settings.
 */
using UnityEngine;
using System;
using I2.Loc;
using TMPro;

public class EndlessButton : Gui2Button {
	public TextMeshPro RecordText;
	public TextMeshPro LeaderboardHintText;
    public GameObject[] Locked;
    public GameObject[] Unlocked;
    public Animation PadAnimation;

    public TextMeshPro BeatToUnlockText;
	public string Level = string.Empty;

    protected override void Start() {
        base.Start();
        Click = new Action(delegate {
            if (string.IsNullOrEmpty(Level))
                return;
            if (Gui2.Instance.LoadingView.Visible)
                return;
            Runner.NextLoadResource = Level;
            LoadingScreen.Instance.LoadGameLevel();
        });
    }

    public void Setup(bool enabled) {
        for (int index = 0; index < this.Locked.Length; ++index) {
            this.Locked[index].SetActive(!enabled);
        }
        for (int index = 0; index < this.Unlocked.Length; ++index) {
            this.Unlocked[index].SetActive(enabled);
        }
        // Sampling the clip at time 0 snaps the pad to the first frame of the chosen clip without
        // playing it.
        PadAnimation.GetClip(enabled ? "open" : "closed").SampleAnimation(PadAnimation.gameObject, 0);
        // The record returned here sets the text, and a record of 0 selects the start-playing hint
        // instead of the do-better one.
        int record = RunnerSaveGame.UpdateLevelRecord(Level, 0);
		// N0 with the current culture gives whole numbers with group separators, e.g. 12345 shows
		// as "12,345" in an English culture.
		RecordText.text = ScriptLocalization.EndlessBestScore.Replace("{Score}", record.ToString("N0", LocalizationManager.CurrentCulture));
        if (record == 0) {
			LeaderboardHintText.text = ScriptLocalization.StartPlaying;
		} else {
			LeaderboardHintText.text = ScriptLocalization.YouCanDoBetter;
		}
		RecordText.gameObject.SetActive(enabled);
		LeaderboardHintText.gameObject.SetActive(enabled);
        
        if (BeatToUnlockText != null) {
            // Shows one less than the configured unlock level for each of the three named endless
            // levels, e.g. an unlock level of 10 reads as 9. Any other Level leaves the text
            // unchanged.
            if (Level == "endlessJunk.yaml") {
                BeatToUnlockText.text = string.Format(ScriptLocalization.BeatLevelToUnlock, GameVars.EnableJunkEndlessLevel - 1);
            } else if (Level == "endlessRuins.yaml") {
                BeatToUnlockText.text = string.Format(ScriptLocalization.BeatLevelToUnlock, GameVars.EnableRuinsEndlessLevel - 1);
            } else if (Level == "endlessMines.yaml") {
                BeatToUnlockText.text = string.Format(ScriptLocalization.BeatLevelToUnlock, GameVars.EnableMinesEndlessLevel - 1);
            }
        }
    }
}
