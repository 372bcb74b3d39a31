/*
 * Animates a crushing door pair in a timed cycle of four phases: hold open, ease closed, hold
 * closed, ease open. Each tick places the Top and Bottom rigidbodies symmetrically and scrubs the
 * two press animations to the matching progress. The tick is only registered in play mode,
 * although the script also runs in the editor.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class DoubleDoor : BaseMonoBehaviour {

	public float Period = 2, Delay;
	public float OpenWait = 0.3f, CloseWait = 0.1f;
	[Range(0, 1)] public float CloseSpeed = 0.8f;
	public float OpenSeparation = 8, CloseSeparation = 5;
	public AudioClip CloseClip, OpenClip;

	GameObject[] presses = new GameObject[]{};

	GameObject top, bottom;
	
	bool playedClose, playedOpen;

	float openDuration {
		get {
			// CloseSpeed splits the moving time. With Period 2, OpenWait 0.3 and CloseWait 0.1,
			// the moving time is 1.6, so opening takes 1.28 and closing 0.32.
			return CloseSpeed * (Period - OpenWait - CloseWait);
		}
	}

	float closeDuration {
		get {
			return (1 - CloseSpeed) * (Period - OpenWait - CloseWait);
		}
	}

	protected override void Start () {
		base.Start ();
		top = this.FindChild ("Top").gameObject;
		bottom = this.FindChild ("Bottom").gameObject;
		if (Application.isPlaying) {
			LocalTickerAdd (TickerPriority.Cannon, Tick);
		}
		presses = new GameObject[]{ this.FindChild ("PressTop").gameObject, this.FindChild ("PressBottom").gameObject };
		foreach (var press in presses) {
			// Each press clip's speed becomes its phase duration divided by its clip length.
			press.GetComponent<Animation> ()["Close"].speed = closeDuration / press.GetComponent<Animation> ().GetClip ("Close").length;
			press.GetComponent<Animation> ()["Open"].speed = openDuration / press.GetComponent<Animation> ().GetClip ("Open").length;
		}
	}

	public void Tick () {
		if (!gameObject.activeInHierarchy) return;
		var t = GameTime.FixedTime - Delay;
		// The float % keeps the sign of a negative t, so whole periods are added first to bring t
		// to zero or above.
		while (t < 0) {
			t += Period;
		}
		t %= Period;
		if (t <= OpenWait) {
			playedClose = false;
			playedOpen = false;
			Separate (OpenSeparation, 0, true);
			return;
		}
		t -= OpenWait;
		var closeDuration = (1 - CloseSpeed) * (Period - OpenWait - CloseWait);
		if (t <= closeDuration) {
			if (!playedClose && Application.isPlaying) {
				GetComponent<AudioSource> ().clip = CloseClip;
				// The clip starts at offset t so the sound stays in step if the phase began
				// between ticks.
				GetComponent<AudioSource> ().time = t;
				GetComponent<AudioSource> ().Play ();
				playedClose = true;
			}
			var alpha = Tween.CubicEaseIn (t, 0, 1, closeDuration);
			// The cubic ease-in moves the separation from OpenSeparation to CloseSeparation, and
			// the press clips follow the same alpha.
			Separate (OpenSeparation * (1 - alpha) + CloseSeparation * alpha, alpha, true);
			return;
		}
		t -= closeDuration;

		if (t <= CloseWait) {
			Separate (CloseSeparation, 0, false);
			return;
		}
		t -= CloseWait;
		var openDuration = CloseSpeed * (Period - OpenWait - CloseWait);

		if (OpenClip != null && !playedOpen && Application.isPlaying) {
			GetComponent<AudioSource> ().clip = OpenClip;
			GetComponent<AudioSource> ().time = t;
			GetComponent<AudioSource> ().Play ();
			playedOpen = true;
		}
		var openAlpha = Tween.CubicEaseInOut (t, 0, 1, openDuration);
		Separate (CloseSeparation * (1 - openAlpha) + OpenSeparation * openAlpha, openAlpha, false);
	}

	void Separate (float separation, float alpha, bool closing) {
		// Each half is placed half the separation above or below the door origin along local Y,
		// and the Rigidbody positions are set directly.
		top.GetComponent<Rigidbody>().position = transform.TransformPoint (new Vector3 (0, separation / 2, 0));
		bottom.GetComponent<Rigidbody>().position = transform.TransformPoint (new Vector3 (0, -separation / 2, 0));

		foreach (var press in presses) {
			press.GetComponent<Animation> ().Play (closing ? "Close" : "Open");
			foreach (AnimationState state in press.GetComponent<Animation> ()) {
				// Each state is scrubbed to alpha of its length, then sampled and stopped, so the
				// pose holds without the clip playing on.
				state.time = alpha * state.length;
			}
			press.GetComponent<Animation> ().Sample ();
			press.GetComponent<Animation> ().Stop ();
		}
	}

}
