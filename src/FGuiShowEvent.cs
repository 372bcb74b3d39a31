/*
 * One-frame Flux event that shows the owner's Gui2View, only in play mode.
 */
using UnityEngine;
using Flux;

[FEvent("Gui/Show", typeof(FTrack))]
public class FGuiShowEvent : FEvent {

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {

        if (!Application.isPlaying) {
            return;
        }

        var gui = Owner.GetComponent<Gui2View>();
        if (gui) {
            gui.Show();
        }
    }

    public override int GetMaxLength() {
        return 1;
    }
}
