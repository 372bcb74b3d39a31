/*
 * Pulls the focus camera toward BulletBoy while he is inside this trigger. Entering and leaving
 * each halt the running fade before starting a new one, so only one fade changes alpha. The late
 * Tick blends the camera position toward BulletBoy plus BulletBoyOffset by alpha, and dying or
 * falling drops alpha to zero.
 */
using System.Collections;
using UnityEngine;

public class CloseupCamera : BaseMonoBehaviour {
	public float FadeInTime = 0.5f;
	public float FadeOutTime = 0.5f;
	public Vector3 BulletBoyOffset = new Vector3(0, 0, -2);
	
	FocusCamera focusCamera;
	float alpha;
	IEnumerator coroutine;
	
	protected override void Start() {
		base.Start();
		LocalTickerAdd(TickerPriority.Late, Tick);
	}

	public override void CheckpointReset() {
		base.CheckpointReset();
		alpha = 0;
	}
	
	void OnTriggerEnter(Collider other) {
		var c = Cannoneer.FromCollider(other);
		if (c == BulletBoy) {
			focusCamera = SingletonMonoBehaviour<FocusCamera>.Instance;
			HaltCoroutine(coroutine);
			RunCoroutine(coroutine = FadeCloseup(0, 1, FadeInTime));
		}
	}
	
	void OnTriggerExit(Collider other) {
		var c = Cannoneer.FromCollider(other);
		if (c == BulletBoy) {
			HaltCoroutine(coroutine);
			RunCoroutine(coroutine = FadeCloseup(1, 0, FadeOutTime));
		}
	}
	
	void Tick() {
		if (BulletBoy.State == CannoneerState.Dying || BulletBoy.State == CannoneerState.Falling) {
			StopCoroutines();
			alpha = 0;
		}
		// focusCamera is only set on entry, so nothing moves before the first entry.
		if (focusCamera == null || alpha == 0) return;

		focusCamera.transform.position = Vector3.Lerp(focusCamera.transform.position, BulletBoy.transform.position + BulletBoyOffset, alpha);
	}
	
	IEnumerator FadeCloseup(float start, float target, float time) {
		var startTime = GameTime.FixedTime;
		while (GameTime.FixedTime - startTime < time) {
			// With a 0.5 second fade, 0.25 seconds in gives a linear 0.5, which is then eased.
			alpha = Mathf.Lerp(start, target, (GameTime.FixedTime - startTime)/time);
			alpha = Tween.CubicEaseInOut(alpha, 0, 1, 1);
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		alpha = target;
	}
}
