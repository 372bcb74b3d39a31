/// <summary>
/// Declares a view holding only a continue button, with no logic of its own.
/// </summary>
public class CompleteStatueView : Gui2View
{
    public Gui2Button ContinueButton;
}
