/*
 * Plays the character's intro on the first section of a level. It hides BulletBoy, the listed
 * objects, the ability visuals and two GUI views, and turns input off. It holds the clip's first
 * frame for WaitTime, then plays the clip and the start sound. When CameraStart is set, a dolly
 * zoom from that camera to the main camera runs alongside. When the clip ends, everything hidden
 * comes back and input returns. CheckpointReset stops these coroutines.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;

public class RunnerGameStartAnimation : BaseMonoBehaviour {
	public Camera CameraStart;
	public float CameraTime;
	public GameObject[] HideWhileAnimating;

	Vector3 cameraStartPosition;
	Quaternion cameraStartRotation;
	float cameraStartFov;
	GameObject StartAnimationInstance;

	public string Sound = "Intro lvl 1 3D";
	public float SoundOffset = -0.15f;
	public float WaitTime = 0.6f;

	protected override void Awake() {
		initPriority = TickerPriority.Late;
		if (CameraStart != null) {
			// The pose and field of view of CameraStart are saved once here and restored on every
			// run, so the dolly always starts from the same place even after an earlier run moved
			// the camera.
			cameraStartPosition = CameraStart.transform.localPosition;
			cameraStartRotation = CameraStart.transform.localRotation;
			cameraStartFov = CameraStart.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
		}
		base.Awake();
	}

	public override void LevelFirstStart() {
		// Only the section that comes first in the first scene plays the intro. Other sections
		// with this component do nothing.
		if (Runner.Instance.Scenes[0].SectionSequence[0].Section != GetComponent<RunnerSection>())
			return;

		// On a replay the old intro object is destroyed first, so only one exists.
		if (StartAnimationInstance != null) {
			Destroy(StartAnimationInstance);
			StartAnimationInstance = null;
		}

		if (BulletBoy.Character != null && BulletBoy.Character.StartAnimationPrefab != null)
		{
			StartAnimationInstance = Instantiate(BulletBoy.Character.StartAnimationPrefab);
			StartAnimationInstance.transform.parent = transform;
			StartAnimationInstance.transform.position = GetComponent<RunnerSection>().Start.transform.position;
		}
		if (StartAnimationInstance != null)
			RunCoroutine(CameraRoutine());
	}

	public override void CheckpointReset() {
		StopCoroutines();
	}

	IEnumerator CameraRoutine() {
		var startAnimation = StartAnimationInstance.GetComponentInChildren<Animation>();

		// Waits one update before reading Camera.main and swapping cameras.
		yield return TickerWait.ForUpdate();
		var mainCamera = Camera.main;

		if (CameraStart != null) {
			CameraStart.transform.localPosition = cameraStartPosition;
			CameraStart.transform.localRotation = cameraStartRotation;
			CameraStart.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = cameraStartFov;

			mainCamera.enabled = false;
			CameraStart.gameObject.SetActive(true);
		}

		BBInput.Instance.enabled = false;

		Gui2.RunOnInstance(this, () => {
			Gui2.Instance.CounterView.Hide();
			Gui2.Instance.PauseView.Hide();
		});
		ActivateRenderers(startAnimation.gameObject, true);
		ActivateRenderers(BulletBoy.gameObject, false);
		foreach (var go in HideWhileAnimating) {
			ActivateRenderers(go, false);
		}

		// Disable visibility on all abilities that need to be restored
		foreach (var powerUp in PowerUpManager.Instance.GetComponentsInChildren<Ability>()) {
				powerUp.Visible = false;
		}

		// The long clip goes with the camera dolly. The short clip is used when there is no start
		// camera.
		startAnimation.clip = startAnimation.GetClip(CameraStart != null ? "IntroLong" : "IntroShort");
		startAnimation.Play();
		// Force it to sample the first frame
		foreach (AnimationState s in startAnimation) {
			// Setting every state to time zero, then calling Sample and Stop, shows the pose of
			// frame 0 during the wait without moving the clip forward.
			s.time = 0;
		}
		startAnimation.Sample();
		startAnimation.Stop();

		yield return TickerWait.ForSeconds(WaitTime);

		// A negative SoundOffset makes the sound go first. At -0.15 the sound starts and the clip
		// follows 0.15 s later. A zero or positive offset makes the clip go first by that delay
		// instead.
		if (SoundOffset < 0) {
			MainAudio.PlaySound(Sound);
			yield return TickerWait.ForSeconds(-SoundOffset);
		}

		startAnimation.Play();

		if (CameraStart != null) {
			RunCoroutine(AnimateCamera(mainCamera));
		}

		if (SoundOffset >= 0) {
			yield return TickerWait.ForSeconds(SoundOffset);
			MainAudio.PlaySound(Sound);
		}

		// Checked once per update. Input and visibility come back only after the clip stops.
		while (startAnimation.isPlaying) {
			yield return TickerWait.ForUpdate();
		}

		// The counter reappears only if the power-ups view is not showing.
		if (!Gui2.Instance.PowerUpsView.Visible) {
			Gui2.Instance.CounterView.ShowAnimated();
		}
		Gui2.Instance.PauseView.ShowAnimated();

		BBInput.Instance.enabled = true;
		ActivateRenderers(startAnimation.gameObject, false);
		ActivateRenderers(BulletBoy.gameObject, true);
		foreach (var go in HideWhileAnimating) {
			ActivateRenderers(go, true);
		}

		// Restore powerups
		foreach (var powerUp in PowerUpManager.Instance.GetComponentsInChildren<Ability>()) {
			powerUp.Visible = true;
		}
	}

	IEnumerator AnimateCamera(Camera mainCamera) {
		yield return TickerWait.ForCoroutine(CameraUtil.DollyZoom(CameraStart, mainCamera, CameraStart, CameraTime, 0));
		// The main camera is turned back on and the start camera deactivated only after the dolly
		// finishes.
		mainCamera.enabled = true;
		CameraStart.gameObject.SetActive(false);
	}

	void ActivateRenderers(GameObject gameObject, bool active) {
		// Passing true includes inactive children, so renderers under disabled objects are
		// switched too.
		foreach (var renderer in gameObject.transform.GetComponentsInChildren<Renderer>(true)) {
			renderer.enabled = active;
		}
	}
}
