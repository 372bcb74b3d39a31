/*
 * Makes the award pulse in size and spin around its forward axis, but only while it is visible.
 */
using UnityEngine;

public class RunnerLevelEndAward : BaseMonoBehaviour {
	public float ScaleSpeed = 4f;
	public float ScaleDelta = 0.03f;
	public float BaseScale = 1;

	public float RotationSpeed = 20f;
	
	Vector3 originalScale;

	protected override void Start() {
		base.Start();
		originalScale = transform.localScale;
	}

	void Update () {
		if (GetComponent<Renderer>().isVisible) {
			// Uses real time, so a paused time scale does not stop it. With the default values the
			// scale swings between 0.97 and 1.03 of the starting scale.
			var scale = Mathf.Sin(Time.realtimeSinceStartup * ScaleSpeed) * ScaleDelta + BaseScale;
			transform.localScale = new Vector3(scale * originalScale.x, scale * originalScale.y, scale * originalScale.z);

			transform.localRotation = Quaternion.AngleAxis(RotationSpeed * Time.realtimeSinceStartup, Vector3.forward) * startRotation;
		}
	}
}
