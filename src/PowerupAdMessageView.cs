/*
 * Shows the message that follows a rewarded video: either a revive notice, or the drill or bounce
 * notice for the ability Runner will start with. Its button hides the message and then revives or
 * retries.
 */
using UnityEngine;

public class PowerupAdMessageView : Gui2View
{
    public Gui2Button SweetButton;

    public GameObject DrillContainer;
    public GameObject BounceContainer;
    public GameObject ReviveContainer;

    public void ShowAnimated(bool revive)
    {
        // All three containers are switched off first so only one is visible; any starting ability
        // other than the drill head gets the bounce notice.
        DrillContainer.SetActive(false);
        ReviveContainer.SetActive(false);
        BounceContainer.SetActive(false);

        base.ShowAnimated();
        if (revive)
        {
            ReviveContainer.SetActive(true);
        }
        else if (Runner.Instance.StartWithAbility == PowerUpManager.Instance.DrillHead)
        {
            DrillContainer.SetActive(true);
        }
        else
        {
            BounceContainer.SetActive(true);
        }

        SweetButton.Click = () =>
        {
            HideAnimated();
            if (revive)
            {
                Runner.Instance.Revive(0);
            }
            else
            {
                Runner.Instance.Retry(true);
            }
        };
    }

    /// <summary>
    /// The parameterless show is the non-revive case, which LoseView uses after a rewarded retry.
    /// </summary>
    public override void ShowAnimated()
    {
        ShowAnimated(false);
    }
}
