/*
 * An ability that shows a hold-to-slow button: pressing it halves game speed at SlowMo priority
 * and calls MainAudio.FadePitch with 0.5, and releasing it restores both. Activate wires up the
 * button and, until the tutorial is complete, shows the tutorial text. It never finishes on its
 * own, so it ends only when its coroutine is stopped. Checkpoint resets, disabling and destroying
 * all stop slow motion.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using DevTools;

public class SlowMoAbility : Ability
{
	public const string IdStatic = "SlowMo";

	[HideInInspector]
	public bool Active;

	private float startTime;

	public override string AbilityId
	{
		get { return IdStatic; }
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();
		StopSlowMo();
	}

	private void OnDisable()
	{
		StopSlowMo();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopSlowMo();
	}

	public override IEnumerator Activate()
	{
		Gui2.RunOnInstance(this, () =>
		{
			Gui2.Instance.SlowMoView.ShowAnimated();
			Gui2.Instance.SlowMoView.SlowMoButton.Down = StartSlowMo;
			Gui2.Instance.SlowMoView.SlowMoButton.Up = StopSlowMo;

			if (!RunnerSaveGame.SlowMoTutorialComplete)
			{
				Gui2.Instance.SlowMoTutorialView.ShowAnimated();

				// The Localize component is destroyed first so that it cannot replace the text set
				// below.
				Destroy(Gui2.Instance.SlowMoTutorialView.Text.GetComponent<Localize>());
				Gui2.Instance.SlowMoTutorialView.Text.text = ScriptLocalization.SlowMoTutorialWeb;
			}
		});

		// Looping forever keeps the ability in PowerUpManager's currentAbilities until its
		// coroutine is stopped.
		while (true)
			yield return TickerWait.ForUpdate(TickerPriority.First);
	}

	public override void Reset()
	{
		Gui2.Instance.SlowMoView.HideAnimated();
		if (Gui2.Instance.SlowMoTutorialView.Visible)
			Gui2.Instance.SlowMoTutorialView.HideAnimated();

		Gui2.Instance.SlowMoView.SlowMoButton.Down = null;
		Gui2.Instance.SlowMoView.SlowMoButton.Up = null;
	}

	public void StartSlowMo()
	{
		if (Recorder.HasInstance())
			Recorder.Instance.SlowMoStart();
		Active = true;
		GameTime.Slow(0.5f, SlowMoPriority.SlowMo);
		MainAudio.Instance.FadePitch(0.5f, 0.5f);

		startTime = Time.realtimeSinceStartup;
	}

	public void StopSlowMo()
	{
		GameTime.NormalSpeed(SlowMoPriority.SlowMo);

		// StopSlowMo also runs from OnDisable and OnDestroy, so the pitch fade is requested only
		// while both the MainAudio and GlobalTicker instances exist.
		if (MainAudio.HasInstance() && global::GlobalTicker.HasInstance())
			MainAudio.Instance.FadePitch(1, 0.5f);

		// The tutorial counts as complete only when slow motion was held for more than one real
		// second and the tutorial view is still showing.
		if (Active && Gui2.Instance != null && Gui2.Instance.SlowMoTutorialView.Visible && Time.realtimeSinceStartup - startTime > 1)
		{
			Gui2.Instance.SlowMoTutorialView.HideAnimated();
			RunnerSaveGame.SlowMoTutorialComplete = true;
		}
		Active = false;
	}
}
