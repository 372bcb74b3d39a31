/*
 * A button that, in a build whose BundleVersion is "0", resets the save after five quick taps,
 * unlocks the first Unlock levels and then loads the level menu.
 */
using UnityEngine;

public class ResetTrigger : Gui2Button {
	public int Unlock;
	private int count = 0;
	private float previousTime;

	protected override void Start() {
		base.Start();
		Sound = string.Empty;
		Click = OnClick;
	}

	private void OnClick() {
		if (Build.BundleVersion != "0")
			return;
		// A tap within 0.2 s of the previous one extends the streak, and a slower tap restarts it
		// at 1; only the fifth tap exactly acts, so further taps in the same streak do nothing.
		if (GameTime.FixedTime - previousTime < 0.2f)
			count++;
		else
			count = 1;
		previousTime = GameTime.FixedTime;
		if (count == 5) {
			RunnerSaveGame.Clear();
			int i = 0;
			for (; i < Unlock && RunnerLevels.GetLevel(i) != null; i++)
			{
				var save = RunnerSaveGame.GetLevel(i);
				save.Playable = save.Completed = true;
				// With Unlock 3, levels 0 to 2 become completed, pieces are marked on 0 and 1
				// only, level 3 becomes playable and SelectedLevelNumber ends at 4; the loop also
				// stops at the first missing level.
				save.PieceGrabbed = save.PieceChecked = i < Unlock - 1;
				RunnerSaveGame.SaveLevel(save);
				RunnerSaveGame.SelectedLevelNumber = i+1;
			}
			if (RunnerLevels.GetLevel(i) != null)
			{
				var save = RunnerSaveGame.GetLevel(i);
				save.Playable = true;
				RunnerSaveGame.SaveLevel(save);
				RunnerSaveGame.SelectedLevelNumber = i+1;
			}
			RunnerSaveGame.FirstPowerupTutorialComplete = Unlock >=  GameVars.EnableCoinsLevel;
			Application.LoadLevel("RunnerLevelsMenu");
		}
	}
}
