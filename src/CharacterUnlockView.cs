/*
 * Declares a view holding only a next button, with no logic of its own.
 */
using TMPro;

public class CharacterUnlockView : Gui2View
{
    public Gui2Button NextButton;
}
