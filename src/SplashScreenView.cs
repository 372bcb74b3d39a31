/*
 * A view that only exposes its continue button and adds no behaviour to Gui2View.
 */
using UnityEngine;

public class SplashScreenView : Gui2View
{
    public Gui2Button ContinueButton;
}
