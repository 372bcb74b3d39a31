using UnityEngine;

namespace Flux {
    [FEvent("Animation/Play Legacy Animation", typeof(FLegacyAnimationTrack))]
    public class FPlayLegacyAnimationEvent : FEvent {
        public string Clip;
        public bool CustomLength;
        public bool TriggerPlay;

        protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
            if (TriggerPlay) {
                Owner.GetComponent<Animation>().Play(Clip);
            }
        }

        protected override void OnUpdateEvent(int framesSinceTrigger, float timeSinceTrigger) {
            if (TriggerPlay) {
                return;
            }
            if (Owner.GetComponent<Animation>().isPlaying) {
                Owner.GetComponent<Animation>().Stop();
            }

            // The frame count becomes seconds through the sequence frame rate, e.g. 15 frames at
            // 30 fps gives 0.5 s.
            float time = framesSinceTrigger * 1f / Sequence.FrameRate;
            var clip = Owner.GetComponent<Animation>().GetClip(Clip);
            if (clip == null) {
                return;
            }

            clip.SampleAnimation(Owner.gameObject, time);
        }

        /// <summary>
        /// Without CustomLength, the minimum equals the maximum, so the event length is fixed to
        /// the clip.
        /// </summary>
        public override int GetMinLength() {
            if (CustomLength) {
                return base.GetMinLength();
            }
            return GetMaxLength();
        }

        public override int GetMaxLength() {
            if (CustomLength) {
                return base.GetMaxLength();
            }
            
            var clip = Owner.GetComponent<Animation>().GetClip(Clip);
            // The clip is rounded up to whole frames, e.g. 1.21 s at 30 fps gives 37; a missing
            // clip gives 1.
            return clip != null ? (int)Mathf.Ceil(clip.length * Sequence.FrameRate) : 1;
        }
    }
}
