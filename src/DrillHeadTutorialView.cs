/*
 * Walks the player through buying and using the drill head power-up in a coroutine started by
 * ShowAnimated. It blocks firing and limits touch to one button at a time. It waits for the
 * loading view to close, then plays the intro, mid and outro animations as the coin store opens
 * and the power-up turns on. At the end it restores input and marks the tutorial complete in the
 * save game. Analytics events mark the first and final steps.
 */
using LeTai.Asset.TranslucentImage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrillHeadTutorialView : Gui2View {
    public override void ShowAnimated() {
        RunCoroutine(Tutorial());
    }

    IEnumerator Tutorial() {
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object>() {
            { "tutorial_type", "first_powerup" },
            { "description", "Buy and play first powerup" },
            { "step_number", 0 },
            { "is_final", false },
        });

        BBInput.Instance.CanFire = false;
        // Until the store opens, only the drill head button in the power-ups view takes touches.
        Gui2.Instance.OnlyTouchView = Gui2.Instance.PowerUpsView.DrillHeadButton;
        Gui2.Instance.CurrencyCounterView.HideAnimated();

        while (Gui2.Instance.LoadingView.Visible)
            yield return TickerWait.ForUpdate();

        Show();
        Play("TutorialIntro");

        // Either the coin store opening or the drill head becoming enabled ends this wait, so a
        // player who enables it directly still gets past this step.
        while (!Gui2.Instance.CoinStoreView.Visible && !PowerUpManager.Instance.DrillHead.Enabled)
            yield return TickerWait.ForUpdate();
        Gui2.Instance.OnlyTouchView = Gui2.Instance.CoinStoreView.ItemButtons[0];
        Play("TutorialMid");

        // The loop ends when the store closes or the drill head is enabled, so closing the store
        // without buying still reaches the outro.
        while (Gui2.Instance.CoinStoreView.Visible && !PowerUpManager.Instance.DrillHead.Enabled)
            yield return TickerWait.ForUpdate();

        Play("TutorialOutro");

        BBInput.Instance.CanFire = true;
        Gui2.Instance.OnlyTouchView = null;
        RunnerSaveGame.FirstPowerupTutorialComplete = true;

        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", new Dictionary<string, object>() {
            { "tutorial_type", "first_powerup" },
            { "description", "Buy and play first powerup" },
            { "step_number", 1 },
            { "is_final", true },
        });
    }
}
