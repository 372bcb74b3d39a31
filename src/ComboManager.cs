using Achievements;
using UnityEngine;

/// <summary>
/// Handles the combo system.
/// </summary>
public class ComboManager : AutoDestroySingleton<ComboManager> {

    /// <summary>
    /// Timer coroutine that gets executed whenever you go through a cannon.
    /// </summary>
	System.Collections.IEnumerator timerRoutine;

    /// <summary>
    /// Bounce coroutine executed for UI gameplay effects.
    /// </summary>
	System.Collections.IEnumerator bounceRoutine;

    /// <summary>
    /// Hit combo count.
    /// </summary>
	int currentComboCount = 0;

    /// <summary>
    /// Max combo in this layer.
    /// </summary>
	int maxComboCount = 0;

	public override void Init()
	{
		base.Init();
		LocalTickerAdd(TickerPriority.First, Tick);
	}

	/// <summary>
	/// Aux variable
	/// </summary>
	bool endedCombo;

	void Tick()
	{
		// endedCombo makes dying or falling end the combo only once. It is cleared on the next
		// cannon entry.
		if(BulletBoy.State == CannoneerState.Dying || BulletBoy.State == CannoneerState.Falling)
		{
			if(!endedCombo)
			{
				endedCombo = true;
				StopTimer();
				EndCombo();
			}
		}
	}

    /// <summary>
    /// Gets called if we reset the checkpoint, we have to reset the combos and stuff
    /// </summary>
	public override void CheckpointReset() {
		maxComboCount = 0;

		if(!enabled)
			return;

		// Combos start only after the level set by EnableComboLevel, a 1-based number, is
		// playable.
		if(!RunnerSaveGame.GetLevel(GameVars.EnableComboLevel-1).Playable)
			return;

	    // Removing before adding keeps a single subscription across resets.
	    global::BulletBoy.Instance.OnEnterCannon -= onCannonEnter;
	    global::BulletBoy.Instance.OnEnterCannon += onCannonEnter;
	    global::BulletBoy.Instance.OnFire -= onCannonFired;
	    global::BulletBoy.Instance.OnFire += onCannonFired;

		currentComboCount = 0;
		Gui2.RunOnInstance(this, () => {
			Gui2.Instance.ComboCounterView.SetCombo(currentComboCount);
			Gui2.Instance.ComboCounterView.SetTimer(0);
			Gui2.Instance.ComboCounterView.GoToLastFrame("Increment");
			Gui2.Instance.ComboCounterView.GoToLastFrame("Outro");
		});

        StopTimer();

		base.CheckpointReset();
	}

    /// <summary>
    /// Gets called when the player enters a cannon or portal.
    /// </summary>
    /// <param name="cannon"></param>
    void onCannonEnter(Cannon cannon) {
		endedCombo = false;

        if (SingletonMonoBehaviour<Runner>.Instance.CurrentScene.IsEndCannon(cannon)) {
            IncrementCombo();
            StopTimer();
            EndCombo();
          
            // achievement wall punch, end cannoneer after combo 0
            if (maxComboCount < 2 && SingletonMonoBehaviour<AchievementManager>.HasInstance())
                AchievementManager.Instance.Combo0();
        } else {
            // for now it's 1.5 seconds before showing end combo
            float t = 1.5f;
            // Each non-end cannon counts one combo step, then gives 1.5 s to fire before the combo
            // ends.
            timerRoutine = RunCoroutine(Timer(t));
        }
    }

    /// <summary>
    /// Gets called when the player fires.
    /// </summary>
    void onCannonFired() {
        // if the timer was running, stop it and hide,
        // if it wasn't running, skip
        if (timerRoutine != null) {
            StopTimer();
            Gui2.Instance.ComboCounterView.SetTimer(0);
        }
    }

    void StopTimer() {
        HaltCoroutine(timerRoutine);
        timerRoutine = null;
    }

    /// <summary>
    /// Timer coroutine.
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    System.Collections.IEnumerator Timer(float time) {
        IncrementCombo();
        float start = GameTime.FixedTime;
        while (GameTime.FixedTime - start < time) {
            Gui2.Instance.ComboCounterView.SetTimer((GameTime.FixedTime - start) / time);
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
        EndCombo();
        timerRoutine = null;
    }

    /// <summary>
    /// Increments combo count, plays the pitch modified sound, and animates the GUI.
    /// </summary>
    void IncrementCombo() {
        ++currentComboCount;
       
		if(currentComboCount >= 2) {
			Gui2.Instance.ComboCounterView.SetCombo(currentComboCount);
            var source = MainAudio.PlaySound("SFX Combo");

            if (source != null)
                source.pitch = 1 + Mathf.Atan(((float)currentComboCount - 2) / 60);
		}
        
		// animate combo sprite
		if(currentComboCount == 2)
			Gui2.Instance.ComboCounterView.ShowAnimated();
        else if (currentComboCount > 2)
            Gui2.Instance.ComboCounterView.Play("Increment");

        switch (currentComboCount) {
            case 20:
                if (SingletonMonoBehaviour<AchievementManager>.HasInstance())
                    AchievementManager.instance.Combo20();
                break;
            case 50:
                if (SingletonMonoBehaviour<AchievementManager>.HasInstance())
                    AchievementManager.Instance.Combo50();
                break;
            case 100:
                if (SingletonMonoBehaviour<AchievementManager>.HasInstance())
                    AchievementManager.Instance.Combo100();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ends combo, sets the combo spritesheet as finished, updates score count and coin count and stuff.
    /// </summary>
    void EndCombo() {
		if(currentComboCount >= 2) {
			Gui2.Instance.ComboCounterView.HideAnimated();
			// increment coin count
			var coins = Mathf.RoundToInt(Mathf.Pow(currentComboCount, GameVars.ComboCoinsExponent) * GameVars.ComboCoinsFactor);
            if (SingletonMonoBehaviour<Runner>.HasInstance())
                SingletonMonoBehaviour<Runner>.Instance.ScoreCount.AddScoreCount("<color=yellow>" + currentComboCount + "x Combo</color>", coins);
            Gui2.Instance.CoinCounterView.IncrementCoins(coins, true);
		}
		// This holds the most recent combo, not the largest, so a short later combo lowers it.
		maxComboCount = currentComboCount;

        KongregateWebAPI.SubmitStat("Combo", currentComboCount);
		currentComboCount = 0;
	}
}
