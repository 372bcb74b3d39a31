/*
 * Pause overlay for a run: one toggle handles both pausing and resuming. Each direction freezes or
 * resumes game time, mutes or restores the game mixer group, and disables or enables player input.
 * Retry and Menu call the toggle first, so the game is unpaused with sound and input restored
 * before they act.
 */
using UnityEngine;

public class InGamePauseView : Gui2View {
	public Gui2Button PauseButton;
	public Gui2Button MenuButton;
	public Gui2Button RetryButton;
	public Gui2Button ContinueButton;
	public TMPro.TextMeshPro LevelNumber;
	public TMPro.TextMeshPro LevelTitle;
	public GameObject PauseMenu;

	protected override void Start() {
		base.Start();

		PauseButton.Click = TogglePause;
		ContinueButton.Click = TogglePause;
		RetryButton.Click = Retry;
		MenuButton.Click = Menu;
		
		// Poses the overlay at the start of its Pause clip so it begins in the unpaused look.
		GoToFirstFrame("Pause");

		PauseMenu.SetActive(false);
	}

	public void TogglePause() {
		if (GameTime.Paused) {
			Play("Resume");
			// Clears firing state so the tap that closed the menu does not fire on resume.
			SingletonMonoBehaviour<BBInput>.Instance.Firing = SingletonMonoBehaviour<BBInput>.Instance.Fired = false;
			GameTime.Resume();
			
			Gui2.Instance.PowerUpsView.HideAnimated();
			
			// Menu buttons stop taking touches while the Resume clip plays.
			MenuButton.TouchEnabled = ContinueButton.TouchEnabled = RetryButton.TouchEnabled = false;
			
			if (SingletonMonoBehaviour<MainAudio>.HasInstance()) SingletonMonoBehaviour<MainAudio>.Instance.Mixer.SetFloat("gameVolume", 0);
			SingletonMonoBehaviour<BBInput>.Instance.enabled = true;
		} else {
			PauseMenu.SetActive(true);

            Play("Pause");
			GameTime.Pause();
			
			Gui2.Instance.PowerUpsView.ShowAnimated();
			MenuButton.TouchEnabled = ContinueButton.TouchEnabled = RetryButton.TouchEnabled = true;
			
			// A known level shows its number and title; an endless resource shows ∞ and its
			// localized name, with an unlisted resource giving an empty title; otherwise a fixed
			// fallback is shown.
			RunnerLevel level = RunnerLevels.GetLevel(SingletonMonoBehaviour<Runner>.Instance.LoadResource, SingletonMonoBehaviour<Runner>.Instance.LoadLevel);
			if (level != null) {
				LevelNumber.text = level.Number.ToString();
				LevelTitle.text = level.Title;
			} else if (!string.IsNullOrEmpty(Runner.Instance.LoadResource)) {
				string title = string.Empty;
				switch (Runner.Instance.LoadResource) {
					case "endlessCity.yaml":
						title = I2.Loc.ScriptLocalization.EndlessCityUnformatted;
						break;
					case "endlessJunk.yaml":
						title = I2.Loc.ScriptLocalization.EndlessWreckUnformatted;
						break;
					case "endlessRuins.yaml":
						title = I2.Loc.ScriptLocalization.EndlessRuinsUnformatted;
						break;
					case "endlessMines.yaml":
						title = I2.Loc.ScriptLocalization.EndlessMinesUnformatted;
						break;
				}
				LevelTitle.text = title;
				LevelNumber.text = "∞";
			} else {
				LevelNumber.text = "0";
				LevelTitle.text = "Bullet Boy";
			}

			// -80 silences the game group until resume sets it back to 0.
			if (SingletonMonoBehaviour<MainAudio>.HasInstance()) SingletonMonoBehaviour<MainAudio>.Instance.Mixer.SetFloat("gameVolume", -80);
			SingletonMonoBehaviour<BBInput>.Instance.enabled = false;
		}
	}
	
	private void Retry() {
		TogglePause();
		if (SingletonMonoBehaviour<PowerUpManager>.HasInstance()) SingletonMonoBehaviour<PowerUpManager>.Instance.Reset();
		SingletonMonoBehaviour<Runner>.Instance.Retry(true);
	}
	
	private void Menu() {
		TogglePause();
		Runner.Instance.LoadMenu();
	}
	
	/// <summary>
	/// Appears only once level 0 has been completed.
	/// </summary>
	public override void Show() {
		if (RunnerSaveGame.GetLevel(0).Completed) base.Show();
	}
}
