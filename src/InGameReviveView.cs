/*
 * Revive offer shown on death: ReviveCoroutine shows it, runs a four-second cut-off timer and
 * waits for a choice, a timeout or a purchase in progress. Afterwards it finishes any revive
 * bought through the store and logs whether the player was revived. The buttons spend revives,
 * open the store, give up or play a rewarded video. The done and pauseTimer flags they set are
 * what the coroutine's loop watches. Handlers are cleared as soon as a choice starts, so a second
 * tap cannot act twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameReviveView : Gui2View {
	public Gui2Button ReviveButton;
	public Gui2Button BackButton;
	public GameObject Timer;
	public Gui2Button MoreRevivesButton;
	public Gui2Button ReviveWithAdButton;
	public GameObject ReviveWithAddContainer;
	public GameObject TutorialTexts;
	public TMPro.TextMeshPro RevivesLeftText;
	public TMPro.TextMeshPro TutorialReplaceCountText;
	public TMPro.TextMeshPro ReviveCostText;

	private bool done;
	private bool pauseTimer;
	
	protected override void Start() {
		base.Start();
		
		Hide();
	}
	
	/// <summary>
	/// Giving up only ends the wait; nothing is spent.
	/// </summary>
	private void Back() {
		done = true;

		ReviveButton.Click = null;
		MoreRevivesButton.Click = null;
		BackButton.Click = null;
		ReviveWithAdButton.Click = null;
	}
		
	/// <summary>
	/// With enough revives the cost is spent and the view plays out. Otherwise the store opens
	/// unless a purchase is already processing, and done stays false. ReviveCoroutine then keeps
	/// waiting until its timer ends or a purchase starts processing.
	/// </summary>
	public void Revive(int cost) {
		if (RunnerSaveGame.Revives >= cost) {
			RunnerSaveGame.ReviveTutorialComplete = true;
			done = true;
			Runner.Instance.Revive(cost);
			RevivesLeftText.text = RunnerSaveGame.Revives.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);
			Play("Outro");
		} else {
			if (!Gui2.Instance.StoreProcessView.Processing) {
				Gui2.Instance.ReviveStoreView.ShowAnimated();
				Play("Outro");
			}
		}
		clearButtons();
	}
	
	/// <summary>
	/// Sets done only after the ad message has been dismissed; pauseTimer stays true meanwhile, so
	/// the countdown is frozen.
	/// </summary>
	private IEnumerator reviveFree() {
		Play("Outro");
		while (IsPlaying) yield return TickerWait.ForUpdate(TickerPriority.First);

		Gui2.Instance.PowerupAdMessageView.ShowAnimated(true);
		
		while (Gui2.Instance.PowerupAdMessageView.Visible) yield return TickerWait.ForUpdate(TickerPriority.First);
		
		done = true;
	}
	
	public void ReviveWithAd() {
		// Hides the offer at once, so a video can be requested only once per offer.
		ReviveWithAddContainer.SetActive(false);
		if (!SingletonMonoBehaviour<SupersonicManager>.Instance.VRAvailable) return;
		RunCoroutine(reviveWithAdCoroutine());
	}
	
	private IEnumerator reviveWithAdCoroutine() {
		pauseTimer = true;
		clearButtons();
		
		Dictionary<string, object> swrveMap = new Dictionary<string, object> {
			{"is_optional", true},
			{"ad_type", "Rewarded Video"},
			{"context_of_offer", "End of run"}
		};
		KongregateAPI.GetAPI ().Analytics.AddEvent ("ad_start", swrveMap);

		Gui2.Instance.StoreProcessView.ShowAnimated();
		// Processing is forced false because ReviveCoroutine's loop ends as soon as Processing is
		// true.
		Gui2.Instance.StoreProcessView.Processing = false;
		yield return TickerWait.ForCoroutine(RunCoroutine(SingletonMonoBehaviour<SupersonicManager>.Instance.ShowVideo()));
		Gui2.Instance.StoreProcessView.HideAnimated();
		
		string reward = "None";
		if (SingletonMonoBehaviour<SupersonicManager>.Instance.GotReward) {
			reward = "Revive";
		}
		
		swrveMap = new Dictionary<string, object> {
			{"reward", reward},
			{"ad_type", "Rewarded Video"},
			{"context_of_offer", "End of run"}
		}; 
		KongregateAPI.GetAPI ().Analytics.AddEvent ("ad_end", swrveMap);

		while (Gui2.Instance.StoreProcessView.Visible) yield return TickerWait.ForUpdate(TickerPriority.First);
		Gui2.Instance.StoreProcessView.Processing = false;
		
		// Without a reward the countdown resumes and the buttons return.
		if (SingletonMonoBehaviour<SupersonicManager>.Instance.GotReward) {
			RunCoroutine(reviveFree());
			yield break;
		}
		
		pauseTimer = false;
		setUpButtons();
	}
		
	private void clearButtons() {
		ReviveButton.Click = null;
		MoreRevivesButton.Click = null;
		BackButton.Click = null;
		ReviveWithAdButton.Click = null;
	}
	
	private void setUpButtons() {
		BackButton.Click = Back;
		ReviveButton.Click = 		() => { Revive(Runner.Instance.ReviveCost); };
		MoreRevivesButton.Click =	() => { Revive(Runner.Instance.ReviveCost); };
		ReviveWithAdButton.Click =	() => { ReviveWithAd(); };
	}
	
	public IEnumerator ReviveCoroutine() {
		if (!Runner.HasInstance() || !Runner.Instance.CanRevive()) yield break; // Catch if the player dies at the moment the finish or pause menu are enabled.
		
		ReviveCostText.text = Runner.Instance.ReviveCost.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);
		Pomelo.Analytics.LogReviveShow(RunnerSaveGame.Revives);
		
		Gui2.Instance.PauseView.Hide();
		
		ReviveButton.Reset();
		setUpButtons();
		// The video offer appears only if a video is available and the run has not already been
		// revived for free.
		ReviveWithAddContainer.SetActive(SingletonMonoBehaviour<SupersonicManager>.Instance.VRAvailable && !Runner.Instance.RevivedForFree);
		
		done = false;
		pauseTimer = false;
		Runner.Instance.MenuMusicFilter();

		Show();
		Play("Intro");

		// During the tutorial the timer never runs down, so the player must choose.
		bool isTutorial = !RunnerSaveGame.ReviveTutorialComplete;
		TutorialTexts.SetActive(isTutorial);
		
		if (isTutorial) {
			Debug.Log(GameVars.StartRevives);
			TutorialReplaceCountText.text = string.Format(I2.Loc.ScriptLocalization.ReviveTutorial2, GameVars.StartRevives);
			
			if (Gui2.Instance.CounterView.Visible) Gui2.Instance.CounterView.HideAnimated();
		}
		
		Gui2.Instance.CoinCounterView.HideAnimated();

		RevivesLeftText.text = RunnerSaveGame.Revives.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);

		// Each tick subtracts FixedDelta from four seconds, e.g. after two seconds the timer shows
		// 0.5.
		float reviveTime = 4.0f;
		float timeLeft = reviveTime;
		SetTimer(1);
		
		while (
			!done && 
			timeLeft > 0 &&  
			(!Gui2.HasInstance() || !Gui2.Instance.StoreProcessView.Processing)
		) {
			if (!isTutorial && !pauseTimer) {
				timeLeft -= GameTime.FixedDelta;
				SetTimer(timeLeft / reviveTime);
			}
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		
		clearButtons();
		Play("Outro");

		// While the store is processing or visible, this keeps waiting. Once revives cover the
		// cost and the store is the top view, it is closed through the back stack, and then the
		// revive is applied.
		if (Gui2.Instance.StoreProcessView.Processing || Gui2.Instance.ReviveStoreView.Visible) {
			int cost = Runner.Instance.ReviveCost;
			while (Gui2.Instance.StoreProcessView.Processing || Gui2.Instance.ReviveStoreView.Visible) {
				if (RunnerSaveGame.Revives >= cost &&
					Gui2.Instance.ReviveStoreView == Gui2.Instance.BackButtonView.TopView)
				{
					Gui2.Instance.BackButtonView.Back();
				}
				yield return TickerWait.ForUpdate(TickerPriority.First);
			}
		
			if (RunnerSaveGame.Revives >= cost) {
				RunnerSaveGame.ReviveTutorialComplete = true;
				Runner.Instance.Revive(cost);
			}
		}
		// Counted as accepted when the player is no longer dying or falling, whichever path
		// revived them.
		if (BulletBoy.Instance.State != CannoneerState.Dying &&
			BulletBoy.Instance.State != CannoneerState.Falling)
		{
			Pomelo.Analytics.LogReviveAccept(RunnerSaveGame.Revives);
		} else {
			Pomelo.Analytics.LogReviveDismiss(RunnerSaveGame.Revives);
		}
	}

	/// <summary>
	/// 1 shows a full timer and 0 an empty one, set on this renderer's own material instance.
	/// </summary>
	public void SetTimer(float t) {
		Timer.GetComponent<Renderer>().material.SetFloat("_CutVal", t);
	}
}
