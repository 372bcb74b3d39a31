/*
 * Runs a two-step bouncy power-up tutorial as a coroutine. It logs the start step, stops firing,
 * restricts touch to the coins button, hides the currency counter and waits for the loading view
 * to close before showing itself. A click on the coins button grants the 1000-coin pack once and
 * moves touch to the bouncy power-up button. When the bouncy power-up is enabled it plays the
 * outro, restores firing and free touch, and logs the final step.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class BouncyTutorialView : Gui2View
{
    public Gui2Button CoinsButton;

    /// <summary>
    /// Base showing is not called; the coroutine calls Show itself only after loading ends.
    /// </summary>
    public override void ShowAnimated()
    {
        RunCoroutine(Tutorial());
    }

    IEnumerator Tutorial()
    {
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, System.Object>() {
			{"tutorial_type", "bouncy_powerup"},
			{"description", "Buy and play bouncy powerup"},
			{"step_number", 0},
			{"is_final", false}});

        SingletonMonoBehaviour<BBInput>.Instance.CanFire = false;

        Gui2.Instance.OnlyTouchView = CoinsButton;
        Gui2.Instance.CurrencyCounterView.HideAnimated();

        while (Gui2.Instance.LoadingView.Visible)
        {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        Show();
        Play("TutorialIntro");

        bool coinsComplete = false;
        CoinsButton.Click = () =>
        {
            // The save flag limits the coin grant to a single time, but every click still moves
            // the tutorial on.
            if (!RunnerSaveGame.BouncyTutorialComplete)
            {
                SingletonMonoBehaviour<StoreManager>.Instance.ApplyPurchase(SingletonMonoBehaviour<StoreManager>.Instance.FindItem(StoreManager.Coins1000Pack), true);
                RunnerSaveGame.BouncyTutorialComplete = true;
            }

            coinsComplete = true;
        };

        while (!coinsComplete)
        {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        Gui2.Instance.OnlyTouchView = Gui2.Instance.PowerUpsView.BouncyButton;

        Play("TutorialMid");

        // Polled once per update until the player turns on the bouncy power-up through the only
        // touchable button.
        while (!SingletonMonoBehaviour<PowerUpManager>.Instance.Bouncy.Enabled)
        {
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        Play("TutorialOutro");

        SingletonMonoBehaviour<BBInput>.Instance.CanFire = true;
        Gui2.Instance.OnlyTouchView = null;

        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, System.Object>() {
			{"tutorial_type", "bouncy_powerup"},
			{"description", "Buy and play bouncy powerup"},
			{"step_number", 1},
			{"is_final", true}});
    }
}
