/*
 * Maps the secondary input key onto the dive button while the view is visible and touchable. The
 * Pressed checks make the key's press and release send one touch-began and one touch-ended, not
 * one per frame.
 */
using TMPro;

public class DiveView : Gui2View
{
    public Gui2Button Button;

    void Update()
    {
        if (!TouchEnabledInHierarchy || !Visible) return;

        if (!Button.Pressed && SingletonMonoBehaviour<BBInput>.Instance.IsSecondaryKeyDown)
        {
            Button.OnTouchBegan(0, UnityEngine.Vector3.zero);
        }

        if (Button.Pressed && !SingletonMonoBehaviour<BBInput>.Instance.IsSecondaryKeyDown)
        {
            Button.OnTouchEnded(0, UnityEngine.Vector3.zero, true);
        }
    }
}
