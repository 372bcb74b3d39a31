/*
 * One-frame Flux event that makes the owner's Gui2View update its text, in edit mode as well.
 */
using UnityEngine;
using Flux;

[FEvent("Gui/UpdateText", typeof(FTrack))]
public class FGuiUpdateText : FEvent {

    public string PlaySequence;

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
        var gui = Owner.GetComponent<Gui2View>();
        if (gui) {
            gui.UpdateText();
        }
    }

    public override int GetMaxLength() {
        return 1;
    }
}
