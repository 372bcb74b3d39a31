/*
 * Swaps the _LightRamp texture on child renderers according to how close BulletBoy is along z
 * while it is inside this trigger. Start builds FrameCount blended textures from FarRamp to
 * CloseRamp and shows the far one. The trigger events track whether BulletBoy is inside, and
 * Update maps its distance from the box collider's centre to a frame. SetTexture writes only when
 * the frame changes.
 */
using UnityEngine;
using System.Collections.Generic;
using DevTools;

public class RampSwitch : BaseMonoBehaviour {
	public Texture2D FarRamp;
	public Texture2D CloseRamp;
	Texture2D[] frames;
	bool inside;
	public float MinDistance = 1;
	public float MaxDistance = 21;
	public int FrameCount = 20;
	/// <summary>
	/// -1 matches no frame, so the first SetTexture(0) from Start always applies.
	/// </summary>
	int lastFrame = -1;
	List<Renderer> renderers = new List<Renderer>();

	protected override void Start () {
		base.Start();

		foreach (var renderer in GetComponentsInChildren<Renderer>()) {
			// Only renderers whose shared material has a _LightRamp property are collected.
			if (renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.HasProperty("_LightRamp"))
				renderers.Add(renderer);
		}

		frames = new Texture2D[FrameCount];

		var p0 = FarRamp.GetPixels();
		var p1 = CloseRamp.GetPixels();
		var p = new Color[p0.Length];
		for (int i = 0; i < frames.Length; i++) {
			for (int j = 0; j < p0.Length; j++) {
				// Frame 0 is FarRamp and frame FrameCount-1 is CloseRamp, with even steps between
				// them.
				p[j] = Color.Lerp(p0[j], p1[j], i * 1f / (frames.Length - 1));
			}
			frames[i] = new Texture2D(FarRamp.width, FarRamp.height, TextureFormat.RGB24, false);
			frames[i].SetPixels(p);
			frames[i].wrapMode = TextureWrapMode.Clamp;
			frames[i].Apply();
		}

		SetTexture(0);
	}

	void OnTriggerEnter(Collider other) {
		if (Cannoneer.FromCollider(other) is BulletBoy) {
			inside = true;
		}
	}

	void OnTriggerExit(Collider other) {
		if (Cannoneer.FromCollider(other) is BulletBoy) {
			inside = false;
		}
	}

	void Update () {
		if (inside) {
			var col = ((BoxCollider)GetComponent<Collider>());
			// Takes the z distance from the collider centre, subtracts MinDistance, divides by the
			// Min-Max span, then inverts the result. With the defaults 1 and 21 and 20 frames, 11
			// units away gives 0.5 and frame 9, 1 unit or less gives frame 19 (CloseRamp), and 21
			// or more gives frame 0.
			var playerDistance = (Mathf.Abs(BulletBoy.transform.position.z - (col.center.z + col.transform.position.z)) - MinDistance) / (MaxDistance - MinDistance);
			playerDistance = 1 - Mathf.Clamp01(playerDistance);
			SetTexture((int)(playerDistance * (frames.Length-1)));
		}
	}

	void SetTexture(int frame) {
		if (lastFrame == frame)
			return;
		lastFrame = frame;

		var tex = frames[frame];
		foreach (var renderer in renderers) {
			// renderer.material gives each renderer its own material instance, so other objects
			// that share the material keep their ramp.
			renderer.material.SetTexture("_LightRamp", tex);
		}
	}

	protected override void OnDestroy () {
		base.OnDestroy();
		// The ramp frames and the renderers' material copies live as long as this instance.
		foreach (var renderer in renderers)
			if (renderer != null)
				Destroy(renderer.material);
		if (frames != null)
			foreach (var frame in frames)
				Destroy(frame);
	}
}
