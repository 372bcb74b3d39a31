/*
 * Flux event that plays Clip by name through MainAudio, only in play mode.
 */
using Flux;
using UnityEngine;

[FEvent("MasterAudio/Play", typeof(FTrack))]
public class FMasterAudioPlay : FEvent {

    public string Clip;

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
        if (!Application.isPlaying) {
            return;
        }
        MainAudio.PlaySound(Clip);
    }

}
