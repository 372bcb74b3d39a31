/*
 * One-frame Flux event that plays PlaySequence on the owner's Gui2View, in edit mode as well.
 */
using UnityEngine;
using Flux;

[FEvent("Gui/Play", typeof(FTrack))]
public class FGuiPlayEvent : FEvent {

    public string PlaySequence;

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
        var gui = Owner.GetComponent<Gui2View>();
        if (gui) {
            gui.Play(PlaySequence, null);
        }
    }

    public override int GetMaxLength() {
        return 1;
    }
}
