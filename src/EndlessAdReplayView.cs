/*
 * Chooses the intro and outro clips by whether bounce is enabled: the drill-only variant when it
 * is off, both otherwise. Hiding passes Hide as the completion callback, so the view stays up with
 * touch disabled until the outro finishes.
 */
using UnityEngine;

public class EndlessAdReplayView : Gui2View {
    public Gui2Button DrillButton;
    public Gui2Button BounceButton;
    public GameObject DrillContainer;
    public GameObject BounceContainer;

    public override void ShowAnimated() {
        Show();
        if (!GameVars.BounceEnabled)
            Play("IntroDrill");
        else
            Play("IntroBoth");
    }

    public override void HideAnimated() {
        Hiding = true;
        TouchEnabled = false;
        if (!GameVars.BounceEnabled)
            Play("OutroDrill", Hide);
        else
            Play("OutroBoth", Hide);
    }
}
