using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's clock: the engine's fixed-step time (plus the offset a replay sets), slowed, sped up
/// or paused through the engine's time scale.
/// </summary>
public static class GameTime {
	public static float originalFixedDelta = 0.02f;

	static float offset;
	static SortedDictionary<SlowMoPriority, float> scales = new SortedDictionary<SlowMoPriority, float>();

	public static float FixedTime {
		get { return Time.fixedTime + offset; }
	}

	public static float FixedDelta {
		get { return Time.fixedDeltaTime; }
	}

	public static bool Paused { get; private set; }

	/// <summary>
	/// The scale of the highest active request, 1 when there is none.
	/// </summary>
	static float Scale {
		get {
			var scale = 1f;
			foreach (var s in scales.Values) {
				scale = s;
			}
			return scale;
		}
	}

	public static bool IsSlow {
		get { return Scale != 1; }
	}

	public static void SetFixedTime(float t) {
		offset = t - Time.fixedTime;
	}

	/// <summary>
	/// Asks for the time scale at this priority; the fixed step is scaled with it, so the steps per
	/// real second stay the same.
	/// </summary>
	public static void Slow(float scale, SlowMoPriority priority) {
		scales[priority] = scale;
		Apply();
	}

	public static void NormalSpeed(SlowMoPriority priority) {
		scales.Remove(priority);
		Apply();
	}

	public static void NormalSpeedAll() {
		scales.Clear();
		Apply();
	}

	public static void Pause() {
		Paused = true;
		Apply();
	}

	public static void Resume() {
		Paused = false;
		Apply();
	}

	/// <summary>
	/// While paused, runs one fixed step and pauses again.
	/// </summary>
	public static void Step() {
		if (Paused) {
			GlobalTicker.Ticker.Run(StepCoroutine());
		}
	}

	static IEnumerator StepCoroutine() {
		Resume();
		yield return TickerWait.ForUpdate();
		Pause();
	}

	static void Apply() {
		var scale = Scale;
		Time.timeScale = Paused ? 0 : scale;
		Time.fixedDeltaTime = originalFixedDelta * scale;
	}
}
