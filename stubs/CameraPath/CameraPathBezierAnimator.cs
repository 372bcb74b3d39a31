// Stand-in for the Camera Path plug-in's CameraPathBezierAnimator: moves a target along a path over animationTime seconds.
using UnityEngine;

public class CameraPathBezierAnimator : MonoBehaviour {
	public delegate void AnimationFinishedEventHandler();

	public event AnimationFinishedEventHandler AnimationFinished;

	public CameraPathBezier bezier;
	public Transform animationTarget;
	public float animationTime = 10;

	float percentage;
	bool playing;

	/// <summary>Share of the path's length reached (0..1).</summary>
	public float usePercentage { get { return percentage; } }

	public void Play() {
		playing = true;
	}

	public void Stop() {
		playing = false;
	}

	public void Seek(float value) {
		percentage = Mathf.Clamp01(value);
		UpdateTarget();
	}

	void Update() {
		if (!playing) return;
		percentage = Mathf.Clamp01(percentage + Time.deltaTime / animationTime);
		UpdateTarget();
		if (percentage >= 1) {
			playing = false;
			if (AnimationFinished != null) AnimationFinished();
		}
	}

	void UpdateTarget() {
		if (bezier == null || animationTarget == null) return;
		float t = bezier.GetNormalisedT(percentage);
		animationTarget.position = bezier.GetPathPosition(t);
		animationTarget.rotation = bezier.GetPathRotation(t);
	}
}
