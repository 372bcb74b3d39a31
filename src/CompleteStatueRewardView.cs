using I2.Loc;
using TMPro;

/// <summary>
/// Declares a reward view with a continue button and a coins label, with no logic of its own.
/// </summary>
public class CompleteStatueRewardView : Gui2View
{
    public Gui2Button ContinueButton;
    public TextMeshPro CoinsText;
}
