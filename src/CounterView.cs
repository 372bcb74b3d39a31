/*
 * Drives a progress graphic by sampling its animation clip at a clamped fraction, and resets it to
 * empty when shown.
 */
using UnityEngine;
using TMPro;

public class CounterView : Gui2View
{
    public Animation CounterAnimation;

    public void SetCounter(float f)
    {
        // Values outside 0 to 1 are clamped, so 1.3 samples the clip's last frame.
        f = Mathf.Clamp01(f);
        CounterAnimation.clip.SampleAnimation(CounterAnimation.gameObject, f * CounterAnimation.clip.length);
    }

    public override void ShowAnimated()
    {
        base.ShowAnimated();
        SetCounter(0);
    }
}
