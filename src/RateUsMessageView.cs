/*
 * Shows a rate-us prompt with No, Later and Yes. No and Yes both save a flag that stops it from
 * showing again, while Later only hides it.
 */
using UnityEngine;
public class RateUsMessageView : Gui2View
{
    public Gui2Button NoButton;
    public Gui2Button LaterButton;
    public Gui2Button YesButton;

    protected override void Start()
    {
        base.Start();
        NoButton.Click = No;
        LaterButton.Click = Later;
        YesButton.Click = Yes;
    }

    private void No()
    {
        RunnerSaveGame.DisableRateUsView = true;
        HideAnimated();
    }

    private void Later()
    {
        HideAnimated();
    }

    private void Yes()
    {
        RunnerSaveGame.DisableRateUsView = true;
        HideAnimated();
    }

    public override void ShowAnimated()
    {
        if(RunnerSaveGame.DisableRateUsView)
        {
            return;
        }
        // The prompt appears only on iPhone, Android and the macOS editor; on any other platform
        // the call does nothing.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.OSXEditor)
        {
            return;
        }
		base.ShowAnimated();

    }
}
