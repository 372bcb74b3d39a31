/*
 * Runs a two-step hint on TutorialLevel: when the start cannon fires, a hold prompt plays; when
 * the cannon control starts rotating, a fire prompt replaces it; when Cannon fires, an outro plays
 * and hides the message. State tracks the current step, and currentCoroutine holds the running
 * animation so each handler halts it before starting the next. Once the state is Fired, later
 * rotate or fire events are ignored until CheckpointReset.
 */
using UnityEngine;
using System.Collections;

public class HoldTutorial : BaseMonoBehaviour
{
	private enum State
	{
		Hidden,
		PromptRotate,
		PromptFire,
		Fired,
	}
	private State state;
	
	public Cannon Cannon;
	public int TutorialLevel = 5;
	public Animation MessageAnimationEnglish;
	public Animation MessageAnimationLocalized;
	
	private Animation MessageAnimation;
	
	private IEnumerator currentCoroutine;

	public override void Init()
	{
		// Picks the English animation only for language code "en"; both objects start inactive,
		// and only the chosen one is shown later.
		MessageAnimation = I2.Loc.LocalizationManager.CurrentLanguageCode == "en" ? MessageAnimationEnglish : MessageAnimationLocalized;
		MessageAnimationLocalized.gameObject.SetActive(false);
		MessageAnimationEnglish.gameObject.SetActive(false);

		base.Init();
	}

	public override void CheckpointReset()
	{
		base.CheckpointReset();

		MessageAnimation.gameObject.SetActive(false);
		state = State.Hidden;
		// Unsubscribes first so repeated resets never stack handlers; removing a delegate that is
		// not attached leaves a C# event unchanged.
		Runner.Instance.CurrentScene.StartCannon.Fired -= HandleStartFired;
		Cannon.GetComponent<CannonControl>().StartRotating -= HandleStartRotating;
		Cannon.Fired -= HandleFired;
		
		if (Runner.Instance.LoadLevel == TutorialLevel)
		{
			Runner.Instance.CurrentScene.StartCannon.Fired += HandleStartFired;
			Cannon.GetComponent<CannonControl>().StartRotating += HandleStartRotating;
			Cannon.Fired += HandleFired;
		}
	}

	private IEnumerator HoldAnimation()
	{
		MessageAnimation.gameObject.SetActive(true);
		MessageAnimation.PlayAnimation("intro1");
		// Waits until the intro clip ends before switching to the looping clip.
		yield return TickerWait.ForAnimation(MessageAnimation);
		MessageAnimation.PlayAnimation("loop1");
	}
	
	private IEnumerator FireAnimation()
	{
		MessageAnimation.gameObject.SetActive(true);
		MessageAnimation.PlayAnimation("intro2");
		yield return TickerWait.ForAnimation(MessageAnimation);
		MessageAnimation.PlayAnimation("loop2");
	}
	
	private IEnumerator OutroAnimation()
	{
		MessageAnimation.PlayAnimation("outro");
		yield return TickerWait.ForAnimation(MessageAnimation);
		MessageAnimation.gameObject.SetActive(false);
	}
	
	private void HandleStartFired(object sender, System.EventArgs e)
	{
		HaltCoroutine(currentCoroutine);
		RunCoroutine(currentCoroutine = HoldAnimation());
		state = State.PromptRotate;		
	}
	
	private void HandleStartRotating()
	{
		// Why would you need this fucking tutorial if you're just touching
		if (state == State.Fired)
			return;
		HaltCoroutine(currentCoroutine);
		RunCoroutine(currentCoroutine = FireAnimation());
		state = State.PromptFire;
	}
	
	private void HandleFired(object sender, System.EventArgs e)
	{
		// If we've already tapped we don't need this shit anymore either
		if (state == State.Fired)
			return;
		HaltCoroutine(currentCoroutine);
		RunCoroutine(currentCoroutine = OutroAnimation());
		state = State.Fired;
	}
}
