/*
 * Sends the main camera's output to a render texture and disables the camera, so the scene is only
 * seen as snapshots. Each snapshot renders once and sets Alpha to 1. OnGUI fills the screen with
 * Color and draws the last frame over it, fading. Snapshots happen at each boundary of the
 * Intervals cycle, and shortly after cannon fires, rush grabs and bounces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrobeLight : SingletonMonoBehaviour<StrobeLight> {

	public Color Color = new Color(0, 0, 0, 1);
	public int Depth = 500;
	public float Alpha;
	public float[] Intervals;

	Texture2D colorTexture;
	RenderTexture targetTexture;

	float totalTime;

	Camera mainCamera;

	bool Black;

	int lastInterval;

	/// <summary>
	/// While set, a priority snapshot suppresses interval snapshots until its fade reaches zero.
	/// </summary>
	bool priorityFlash;

	protected override  void Start () {
		base.Start ();
		colorTexture = new Texture2D (1, 1);
		colorTexture.wrapMode = TextureWrapMode.Repeat;
		colorTexture.SetPixel (0, 0, Color);
		colorTexture.Apply ();

		// Gives the length of one Intervals cycle, which Update uses to wrap game time.
		foreach (var interval in Intervals) {
			totalTime += interval;
		}

		targetTexture = new RenderTexture (Screen.width, Screen.height, 32);
		Camera.main.targetTexture = targetTexture;
		Camera.main.clearFlags = CameraClearFlags.SolidColor;
		mainCamera = Camera.main;
		Camera.main.enabled = false;

		CannonManager.Instance.OnCannonFired += delegate (Cannon c) {
			RunCoroutine (snapShotInTime (.1f, true));
		};

		RushManager.Instance.OnRushGrabbed += delegate (Rush c) {
			RunCoroutine (snapShotInTime (.1f, true));
		};
		
		BulletBoy.OnBounce += delegate (Cannoneer c, Bouncer b) {
			RunCoroutine (snapShotInTime (.08f, true));
		};
	}
	
	IEnumerator snapShotInTime (float time, bool priority) {
		yield return TickerWait.ForSeconds (time, TickerPriority.First);
		if (priority) {
			priorityFlash = true;
		}
		snapShot ();
	}

	void snapShot () {
		Alpha = 1;
		mainCamera.Render ();
	}

	void Update () {
		// The loop finds which interval t falls in. With Intervals {0.5, 1}, t = 0.8 is past 0.5
		// but within 1.5, so i is 1.
		var t = GameTime.FixedTime % totalTime;

		var time = 0.0f;
		int i = 0;
		for (; i < Intervals.Length; i++) {
			if (t <= time + Intervals [i]) {
				break;
			}
			time += Intervals [i];
		}
		// A snapshot is taken only when the interval index changes.
		if (lastInterval != i && !priorityFlash) {
			snapShot ();
		}
		lastInterval = i;
	}

	void OnGUI()
	{
		// The fade drops 0.5 per second, so a full flash fades out in 2 seconds.
		Alpha -= .5f * Time.deltaTime;
		if (Alpha <= 0) {
			priorityFlash = false;
			Alpha = 0;
		}
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), colorTexture);
		var c = GUI.color;
		var lastAlpha = c.a;
		c.a = Alpha;
		GUI.color = c;
		// The frame is drawn with GUI.color alpha set to Alpha, and the previous alpha is restored
		// afterwards.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), targetTexture);
		c.a = lastAlpha;
		GUI.color = c;
	}
}
