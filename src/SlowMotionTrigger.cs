/*
 * Eases the time scale down to 1/Factor when BulletBoy or ColliderTrigger enters and back to 1 on
 * exit, while fading music pitch to 0.5 or 1 over the same InterpolationTime. A late tick cancels
 * the easing and returns GameTime to normal speed once BulletBoy is dying or falling.
 * slowmoCoroutine holds the running ease, so each new one halts the last.
 */
using UnityEngine;
using System.Collections;

public class SlowMotionTrigger : BaseMonoBehaviour
{
	public float Factor = 10.0f;
	public float InterpolationTime = 0.5f;
	public Collider ColliderTrigger;
	
	private float defaultDelta;
	private IEnumerator slowmoCoroutine;

	protected override void Awake()
	{
		base.Awake();
		// Captured in Awake, before this trigger has slowed anything, so step counts use this
		// starting fixed step.
		defaultDelta = Time.fixedDeltaTime;
	}
	
	protected override void Start()
	{
		base.Start();
		
		LocalTickerAdd(TickerPriority.Late, Tick);
	}
	
	private void Tick()
	{
		// We need to exit slow-mo in case we are about to die
		if (BulletBoy.State == CannoneerState.Dying ||
		    BulletBoy.State == CannoneerState.Falling)
		{
			HaltCoroutine(slowmoCoroutine);
			GameTime.NormalSpeed(SlowMoPriority.Trigger);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (Cannoneer.FromCollider(other) == BulletBoy || other == ColliderTrigger)
		{
			HaltCoroutine(slowmoCoroutine);
			RunCoroutine(slowmoCoroutine = InterpolateSlowMo(1.0f / Factor));
			
			// Slow down the music a tad more if possible (we mimic the interpolation used for the slow-mo)
			if (MainAudio.HasInstance())
				MainAudio.Instance.FadePitch(0.5f, InterpolationTime);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (Cannoneer.FromCollider(other) == BulletBoy || other == ColliderTrigger)
		{
			HaltCoroutine(slowmoCoroutine);
			RunCoroutine(slowmoCoroutine = InterpolateSlowMo(1.0f));
			
			// Give the music back it's pep
			if (MainAudio.HasInstance())
				MainAudio.Instance.FadePitch(1.0f, InterpolationTime);
		}
	}
	
	private IEnumerator InterpolateSlowMo(float endScale)
	{
		var startScale = Time.timeScale;
		// Step count is InterpolationTime / defaultDelta, e.g. 0.5 / 0.02 = 25 updates; the ease
		// input runs over 0..steps-1, so the final Slow call sets the exact endScale.
		var steps = (int)(InterpolationTime / defaultDelta);
		for (int i = 0; i < steps; i++)
		{
			var scale = Mathf.Lerp(startScale, endScale, Tween.CubicEaseInOut(i, 0.0f, 1.0f, steps));

			GameTime.Slow(scale, SlowMoPriority.Trigger);
			
			yield return TickerWait.ForUpdate();
		}
		GameTime.Slow(endScale, SlowMoPriority.Trigger);
	}
}
