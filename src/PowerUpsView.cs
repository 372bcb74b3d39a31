/*
 * Offers the drill-head and bouncy power-ups for coins during a run. ShowAnimated returns early if
 * either ability is already active. Otherwise it plays Intro2 or Intro1 depending on the highest
 * playable level and may start a first-time tutorial. outro remembers which sequence HideAnimated
 * must play. A click runs Activate, which may open the coin store first and then spends coins,
 * activates the ability and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpsView : Gui2View
{
    public Gui2Button DrillHeadButton;
    public Gui2Button BouncyButton;
    public TMPro.TextMeshPro DrillHeadPrice;
    public TMPro.TextMeshPro BouncyPrice;

    /// <summary>
    /// Null when no intro has played since the last hide, which sends HideAnimated straight to
    /// Hide.
    /// </summary>
    private string outro;

    List<Ability> Abilities = new List<Ability>();

    public override void ShowAnimated()
    {
        DrillHeadPrice.text = GameVars.DrillHeadPrice.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);
        BouncyPrice.text = GameVars.BouncePrice.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);

        // The list is filled once, on the first show when PowerUpManager exists.
        if (Abilities.Count == 0 && PowerUpManager.HasInstance())
        {
            Abilities.Add(PowerUpManager.Instance.DrillHead);
            Abilities.Add(PowerUpManager.Instance.Bouncy);
        }
        foreach (Ability ability in Abilities)
        {
            // If either ability is already running, the panel and the counters are left as they
            // are.
            if (PowerUpManager.Instance.currentAbilities.Contains(ability))
            {
                return;
            }
        }
        // Levels are compared 1-based. LevelIndex 4 gives 5, which takes the Intro2 branch when
        // EnableBounceLevel is 5 or lower; bounce is checked first, so it wins when both
        // thresholds are met.
        int currentLevel = RunnerSaveGame.MaxPlayableLevel.LevelIndex + 1;
        if (currentLevel >= GameVars.EnableBounceLevel)
        {
            Show();
            Play("Intro2");
            outro = "Outro2";
        }
        else if (currentLevel >= GameVars.EnableDrillHeadLevel)
        {
            Show();
            Play("Intro1");
            outro = "Outro1";
        }
        else
        {
            // Below both unlock levels the panel is hidden, and Hide also clears outro.
            Hide();
        }
        // Counters are swapped only when an intro was played.
        if (outro != null)
        {
            Gui2.Instance.CurrencyCounterView.ShowAnimated();
            Gui2.Instance.CounterView.Hide();
            Gui2.Instance.CoinCounterView.Hide();

            // A tutorial appears only when the loaded level is exactly the unlock level, no
            // resource is set and that tutorial is not yet complete. The drill-head check comes
            // first.
            if (Runner.Instance.LoadLevel + 1 == GameVars.EnableDrillHeadLevel &&
               string.IsNullOrEmpty(Runner.Instance.LoadResource) && !RunnerSaveGame.FirstPowerupTutorialComplete)
            {
               Gui2.Instance.DrillHeadTutorialView.ShowAnimated();
            } 
            else if (Runner.Instance.LoadLevel + 1 == GameVars.EnableBounceLevel &&
                string.IsNullOrEmpty(Runner.Instance.LoadResource) && !RunnerSaveGame.BouncyTutorialComplete)
            {
                  Gui2.Instance.BouncyTutorialView.ShowAnimated();
            }
        }
    }

    public override void HideAnimated()
    {
        if (outro != null)
        {
            // Clicks are cleared so the offers cannot be bought during the outro, and clearing
            // outro sends a second call to Hide.
            DrillHeadButton.Click = BouncyButton.Click = null;
            Play(outro);
            Gui2.Instance.CurrencyCounterView.HideAnimated();
            Gui2.Instance.CounterView.ShowAnimated();
            if (GameVars.CoinsEnabled)
            {
                Gui2.Instance.CoinCounterView.ShowAnimated();
            }
            outro = null;
        }
        else
        {
            Hide();
        }
    }

    private IEnumerator Activate(Gui2Button button, Ability ability, int price)
    {
        // Before its tutorial is done, the drill head always goes through the coin store in
        // tutorial mode, even when the coins suffice.
        if (RunnerSaveGame.TotalCoins < price || (ability == PowerUpManager.Instance.DrillHead && !RunnerSaveGame.FirstPowerupTutorialComplete))
        {
            if(RunnerSaveGame.FirstPowerupTutorialComplete)
            {
                Gui2.Instance.CoinStoreView.ShowAnimated();
            }
            else
            {
                Gui2.Instance.CoinStoreView.ShowForTutorial();
            }
            // Waits one render update at a time until the store closes or the same condition
            // clears; a store still open afterwards is closed with Back.
            while (Gui2.Instance.CoinStoreView.Visible && (RunnerSaveGame.TotalCoins < price || (ability == PowerUpManager.Instance.DrillHead && !RunnerSaveGame.FirstPowerupTutorialComplete)))
            {
                yield return TickerWait.ForRenderUpdate();
            }
            if (Gui2.Instance.CoinStoreView.Visible)
            {
                Gui2.Instance.BackButtonView.Back();
            }
        }
        // If the balance still falls short, nothing is spent and the button is reset so it can be
        // tapped again.
        if (RunnerSaveGame.TotalCoins >= price)
        {
            RunnerSaveGame.SpendCoins(price);
            MainAudio.PlaySound("SFX Powerup " + ability.AbilityId);
            Gui2.Instance.CurrencyCounterView.PlayCoinPurchase();
            PowerUpManager.Instance.Activate(ability);
            HideAnimated();
            // A purchase made while the game is paused also unpauses it.
            if(GameTime.Paused)
            {
                Gui2.Instance.PauseView.TogglePause();
            }
        }
        else
        {
            button.Reset();
        }
    }

    public override void Show()
    {
        base.Show();
        // Buttons are reset and handlers rebound on every show, so each click uses the current
        // GameVars prices.
        DrillHeadButton.Reset();
        BouncyButton.Reset();
        DrillHeadButton.Click = () =>
        {
            RunCoroutine(Activate(DrillHeadButton, PowerUpManager.Instance.DrillHead, GameVars.DrillHeadPrice));
        };
        BouncyButton.Click = () =>
        {
            RunCoroutine(Activate(BouncyButton, PowerUpManager.Instance.Bouncy, GameVars.BouncePrice));
        };
    }

    public override void Hide()
    {
        base.Hide();
        DrillHeadButton.Click = BouncyButton.Click = null;
        outro = null;
    }
}
