/*
 * Flux event that sends Message to the owner's Gui2View, only in play mode.
 */
using UnityEngine;
using Flux;

[FEvent("Gui/Message", typeof(FTrack))]
public class FGuiMessageEvent : FEvent {

    public string Message;

    protected override void OnTrigger(int framesSinceTrigger, float timeSinceTrigger) {
        var gui = Owner.GetComponent<Gui2View>();
        if (gui && Application.isPlaying) {
            gui.Message(Message);
        }
    }
}
