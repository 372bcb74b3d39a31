/*
 * Makes the Cannon on the same object the cannon that ends the level. When he enters, it stops the
 * wall, makes BulletBoy invincible and changes the audio. When it fires, Arrive runs on the global
 * ticker and, after FlyTime, sets Arrived, takes control away and switches to the character's
 * end-level camera with a shake. Reset undoes that state for a retry, and Leave fades the ambience
 * out.
 */
using System.Collections;
using UnityEngine;

public class RunnerEndCannon : BaseMonoBehaviour {
	public float ConsumeTime = 1;
	public float FlyTime = 1;

	IEnumerator shakeCoroutine;
	IEnumerator arriveCoroutine;

	Cannon cannon;

	[HideInInspector]
	public bool Arrived = false;
	Camera mainCamera;

	protected override void Start() {
		base.Start();
		cannon = GetComponent<Cannon>();
		// If the object has no Cannon, none of the end-of-level handlers are attached.
		if (cannon == null) {
			return;
		}
		cannon.AutoFire = true;
		cannon.AutoFireDelay = ConsumeTime;
		cannon.OnEnter += () => {
			if (Runner.Instance.Wall)
				Runner.Instance.Wall.StopMoving();
			BulletBoy.Invincible = true;
			cannon.KeepAliveAlways = true;
			MainAudio.FadeOut("musicFadeVolume", 0.5f);
			MainAudio.PlaySound("CannonEndLevel");
			MainAudio.PlaySound("End Lvl 3D Ambience Loop");
			MainAudio.FadeIn("ambienceVolume", 1f);
			this.PlayAnimation("SuperFire");
		};
		// The handle is kept so that Reset can stop the arrival while he is still in flight.
		cannon.Fired += (_, __) => arriveCoroutine = GlobalTicker.Run(Arrive());
	}

	IEnumerator Arrive() {
		mainCamera = Camera.main;
		MainAudio.PlaySound("EndLevel Music Cue");
		yield return TickerWait.ForSeconds(FlyTime);
		Arrived = true;

		BulletBoy.CedeControl();
		mainCamera.enabled = false;
		BulletBoy.Character.EndLevelCamera.gameObject.SetActive(true);
		BulletBoy.Character.LongCheerClip.PlaySound();
		yield return TickerWait.ForCoroutine(CameraUtil.Interpolate(mainCamera, BulletBoy.Character.EndLevelCamera, BulletBoy.Character.EndLevelCamera, 0.3f));

		// The handle is kept because only Reset stops this shake.
		shakeCoroutine = CameraUtil.ShakeCamera(BulletBoy.Character.EndLevelCamera.transform, -1f, 0.05f);
		GlobalTicker.Run(shakeCoroutine);
	}

	public void Leave(System.Action onEnd) {
		MainAudio.FadeOut("ambienceVolume", 0.5f, () => {
			MainAudio.StopSound("End Lvl 3D Ambience Loop");
		});
		// onEnd runs at once. The fade finishes by itself and only then stops the ambience loop.
		onEnd();
	}

	/// <summary>
	/// Re-enables the main camera and stops the arrival, the shake and ambience so a retry starts
	/// from normal view.
	/// </summary>
	public void Reset() {
		if (mainCamera != null)
			mainCamera.enabled = true;
		Arrived = false;
		GlobalTicker.Stop(arriveCoroutine);
		arriveCoroutine = null;
		GlobalTicker.Stop(shakeCoroutine);
		shakeCoroutine = null;
		MainAudio.StopSound("End Lvl 3D Ambience Loop");
	}
}
