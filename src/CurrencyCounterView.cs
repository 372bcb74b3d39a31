/*
 * Shows the saved coin and revive totals, refreshed at Start and on every RunnerSaveGame.Changed
 * event. Its plus buttons open the revive and coin stores. Coin purchase, refund and store-add all
 * play the "CoinPurchase" animation, and revive adds play "RevivePurchase".
 */
using I2.Loc;
using UnityEngine;

public class CurrencyCounterView : Gui2View
{
    public Gui2Button AddRevivesButton;
    public Gui2Button AddCoinsButton;
    public TMPro.TextMeshPro RevivesText;
    public TMPro.TextMeshPro CoinsText;

    protected override void Start()
    {
        base.Start();
        UpdateCurrencies();
        // The first update fills the labels before any save change happens.
        RunnerSaveGame.Changed += UpdateCurrencies;

        AddRevivesButton.Click = () =>
        {
            Gui2.Instance.ReviveStoreView.ShowAnimated();
        };

        AddCoinsButton.Click = () =>
        {
            Gui2.Instance.CoinStoreView.ShowAnimated();
        };
    }

    private void UpdateCurrencies()
    {
        CoinsText.text = RunnerSaveGame.TotalCoins.ToString("N0", LocalizationManager.CurrentCulture);
        RevivesText.text = RunnerSaveGame.Revives.ToString("N0", LocalizationManager.CurrentCulture);
    }

    public void PlayCoinPurchase()
    {
        Play("CoinPurchase");
    }

    public void PlayCoinRefund()
    {
        Play("CoinPurchase");
    }

    public void PlayCoinAddStore()
    {
        Play("CoinPurchase");
    }

    public void PlayReviveAddStore()
    {
        Play("RevivePurchase");
    }

    public void ShowAddButton()
    {
    }

    public void HideAddButton()
    {
    }
}
