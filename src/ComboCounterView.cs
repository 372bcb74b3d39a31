/*
 * Shows the combo count as "Nx", fills in the final combo message, and drives the timer graphic by
 * sampling its animation clip.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class ComboCounterView : Gui2View
{
    public TextMeshPro ComboText;
    public TextMeshPro FinalComboText;
    public Animation TimerAnimation;

    public void SetCombo(int combo)
    {
        ComboText.text = combo + "x";
        FinalComboText.text = ScriptLocalization.ComboMessage.Replace("{Combo}", combo.ToString("N0", LocalizationManager.CurrentCulture));
    }

    public void SetTimer(float f)
    {
        // f is a fraction of the clip, not clamped here. For example, f 0.5 on a 2 s clip samples
        // at 1 s.
        TimerAnimation.clip.SampleAnimation(TimerAnimation.gameObject, f * TimerAnimation.clip.length);
    }
}
