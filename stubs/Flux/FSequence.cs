// Stand-in for Flux's sequence: a timeline of frames played on unscaled frame time, running its events.
using System.Collections.Generic;
using UnityEngine;

namespace Flux {
	public class FSequence : MonoBehaviour {
		public int FrameRate = 60;
		/// <summary>Length in frames; the sequence also lasts until its last event ends.</summary>
		public int Length;

		/// <summary>Raised when the sequence plays to its end (not on Stop).</summary>
		public event System.Action Finished;

		private float time;
		private int generation;

		public bool IsPlaying { get; private set; }
		private bool paused;

		public int TotalFrames {
			get {
				int n = Length;
				foreach (FEvent e in Events()) n = Mathf.Max(n, e.EndFrame);
				return n;
			}
		}

		public void Play() {
			if (IsPlaying) {
				paused = false;
				return;
			}
			Stop();
			IsPlaying = true;
			time = 0;
		}

		public void Stop() {
			generation++;
			IsPlaying = paused = false;
			time = 0;
			foreach (FEvent e in Events()) e.Stop();
		}

		public void Pause() { paused = IsPlaying; }

		public void Resume() { paused = false; }

		/// <summary>Brings every event to frame (triggering, updating and finishing those it passes); play state is kept.</summary>
		public void SetCurrentFrame(int frame) {
			time = (float)frame / FrameRate;
			UpdateEvents(frame);
		}

		private List<FEvent> Events() {
			List<FEvent> events = new List<FEvent>(GetComponentsInChildren<FEvent>(true));
			events.Sort((a, b) => a.StartFrame.CompareTo(b.StartFrame));
			return events;
		}

		// Returns false when an event restarted or stopped this sequence meanwhile.
		private bool UpdateEvents(int frame) {
			int g = generation;
			foreach (FEvent e in Events()) {
				e.UpdateTo(frame, FrameRate);
				if (g != generation) return false;
			}
			return true;
		}

		private void Update() {
			if (!IsPlaying || paused) return;
			int frame = Mathf.FloorToInt(time * FrameRate + 0.001f);
			time += Time.unscaledDeltaTime;
			if (!UpdateEvents(frame) || paused) return;
			if (frame >= TotalFrames) {
				IsPlaying = false;
				if (Finished != null) Finished();
			}
		}
	}
}
