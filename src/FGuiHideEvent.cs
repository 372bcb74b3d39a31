/*
 * One-frame Flux event that hides the owner's Gui2View, only in play mode.
 */
using UnityEngine;
using Flux;

[FEvent("Gui/Hide", typeof(FTrack))]
public class FGuiHideEvent : FEvent {

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {

        if (!Application.isPlaying) {
            return;
        }

        var gui = Owner.GetComponent<Gui2View>();
        if (gui) {
            gui.Hide();
        }
    }

    public override int GetMaxLength() {
        return 1;
    }
}
