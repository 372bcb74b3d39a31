/*
 * Plays the AudioSource on the owner once, when this timeline event triggers.
 */
using UnityEngine;

namespace Flux {
    [FEvent("Audio/Play Audio Source", typeof(FLegacyAnimationTrack))]
    public class FPlayAudioSource : FEvent {
        protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
            Owner.GetComponent<AudioSource>().Play();
        }

        /// <summary>
        /// Does nothing per frame, so playback runs on its own once started.
        /// </summary>
        protected override void OnUpdateEvent (int framesSinceTrigger, float timeSinceTrigger) {
        }
    }
}
