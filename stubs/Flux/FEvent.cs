// Stand-in for Flux's events, tracks and the [FEvent] attribute: an event is a span of frames on a track, run by its sequence.
using UnityEngine;

namespace Flux {
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class FEventAttribute : System.Attribute {
		public FEventAttribute(string menu, System.Type trackType) {
		}
	}

	/// <summary>Lives on a track's GameObject; covers frames [StartFrame, StartFrame + length).</summary>
	public class FEvent : MonoBehaviour {
		public int StartFrame;
		public int Length = 1;

		internal bool triggered, finished;

		public Transform Owner { get { FTrack t = GetComponentInParent<FTrack>(); return t != null ? t.Owner : null; } }
		public FSequence Sequence { get { return GetComponentInParent<FSequence>(); } }

		internal int EndFrame { get { return StartFrame + Mathf.Clamp(Length, GetMinLength(), GetMaxLength()); } }

		protected virtual void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) { }
		protected virtual void OnUpdateEvent(int framesSinceTrigger, float timeSinceTrigger) { }
		protected virtual void OnFinish() { }

		public virtual int GetMinLength() { return 1; }
		public virtual int GetMaxLength() { return int.MaxValue; }

		/// <summary>Brings the event to the sequence's frame: trigger, update, finish as it passes them.</summary>
		internal void UpdateTo(int frame, int frameRate) {
			if (frame < StartFrame) {
				Stop();
				return;
			}
			int since = frame - StartFrame;
			int end = EndFrame;
			if (!triggered) {
				triggered = true;
				finished = false;
				OnTrigger(since, (float)since / frameRate);
			}
			// Finished, or stopped by its own trigger (a Play of another sequence of the view).
			if (finished || !triggered) return;
			int at = Mathf.Min(since, end - StartFrame);
			OnUpdateEvent(at, (float)at / frameRate);
			if (frame >= end && triggered) {
				finished = true;
				OnFinish();
			}
		}

		internal void Stop() {
			triggered = finished = false;
		}
	}

	/// <summary>Holds events (components on its GameObject or below) acting on Owner.</summary>
	public class FTrack : MonoBehaviour {
		public Transform Owner;

		public virtual bool CanTogglePreview() { return false; }
		public virtual void CreatePreview() { }
		public virtual void ClearPreview() { }
		public virtual bool CanCreatePreview() { return false; }
	}
}
