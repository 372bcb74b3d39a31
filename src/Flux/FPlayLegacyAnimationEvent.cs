using UnityEngine;

namespace Flux {
    [FEvent("Animation/Play Legacy Animation", typeof(FLegacyAnimationTrack))]
    public class FPlayLegacyAnimationEvent : FEvent {
        public string Clip;
        public bool CustomLength;
        public bool TriggerPlay;

        protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
            if (TriggerPlay) {
                ((Component) Owner).GetComponent<Animation>().Play(Clip);
            }
        }

        protected override void OnUpdateEvent(int framesSinceTrigger, float timeSinceTrigger) {
            if (TriggerPlay) {
                return;
            }
            if (((Component) Owner).GetComponent<Animation>().isPlaying) {
                ((Component) Owner).GetComponent<Animation>().Stop();
            }

            float time = framesSinceTrigger * 1f / Sequence.FrameRate;
            var clip = ((Component) Owner).GetComponent<Animation>().GetClip(Clip);
            if (clip == null) {
                return;
            }

            clip.SampleAnimation(((Component) Owner).gameObject, time);
        }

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
            
            var clip = ((Component) Owner).GetComponent<Animation>().GetClip(Clip);
            return clip != null ? (int)Mathf.Ceil(clip.length * Sequence.FrameRate) : 1;
        }
    }
}
