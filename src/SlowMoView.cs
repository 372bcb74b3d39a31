/*
 * Mirrors the secondary key onto the slow-motion button while the view is visible and touchable.
 * Pressing the key begins a touch and releasing it ends one, each only when the button's Pressed
 * state differs.
 */
using UnityEngine;

public class SlowMoView : Gui2View
{
    public Gui2Button SlowMoButton;

    void Update() {
        if(!TouchEnabledInHierarchy || !Visible) {
            return;
        }

        if(!SlowMoButton.Pressed && BBInput.Instance.IsSecondaryKeyDown) {
            SlowMoButton.OnTouchBegan(0, Vector3.zero);
        }
        if(SlowMoButton.Pressed && !BBInput.Instance.IsSecondaryKeyDown) {
            SlowMoButton.OnTouchEnded(0, Vector3.zero, true);
        }
    }
}
