/*
 * Counts coins picked up in the current run. IncrementCoins doubles the amount when the doubler is
 * owned, adds it to the run count and to the saved total, plays the increment animation and
 * optionally a sound. The label is rewritten only by ResetCoins and UpdateText.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class CoinCounterView : Gui2View
{
    public TextMeshPro CoinText;
    private int coins;

    public void ResetCoins()
    {
        coins = 0;
        CoinText.text = coins.ToString("N0");
    }

    public void IncrementCoins(int inc, bool sfx = true)
    {
        // With coins turned off, nothing is counted, saved or played.
        if (!GameVars.CoinsEnabled)
            return;

        if (RunnerSaveGame.HasCoinDoubler)
        {
            // Example: 5 coins with the doubler add 10 to both the run count and the save.
            inc *= 2;
        }

        coins += inc;
        Play("Increment");
        RunnerSaveGame.AddCoinsGame(inc);

        if (sfx)
        {
            // The sound is skipped while the player is dying or falling; with no player instance
            // it still plays.
            if (BulletBoy.Instance == null || (BulletBoy.Instance.State != CannoneerState.Dying && BulletBoy.Instance.State != CannoneerState.Falling))
            {
                MainAudio.PlaySound("SFX Purchase Coins");
            }
        }
    }

    public override void UpdateText()
    {
        if (Application.isPlaying)
        {
            CoinText.text = coins.ToString("N0", LocalizationManager.CurrentCulture);
        }
    }

    public override void ShowAnimated()
    {
		base.ShowAnimated();
		UpdateText();
    }
}
