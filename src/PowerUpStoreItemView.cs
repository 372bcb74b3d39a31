/*
 * Shows one power-up store entry and handles buying and equipping it. Setup reads ownership and
 * the equipped id from RunnerSaveGame and toggles the buttons, owned badges and price. Market
 * items are bought through StoreManager and never equipped here. Coin items are bought with coins
 * and equipped on purchase. Each buy path ends by calling Setup again, and PowerUpStoreView calls
 * Setup on every show.
 */
using System.Collections;
using UnityEngine;

public class PowerUpStoreItemView : Gui2View
{
    public TMPro.TextMeshPro Title;
    public TMPro.TextMeshPro Description;
    public TMPro.TextMeshPro Price;
    public Gui2Button EquipButton;
    public Gui2Button BuyButton;
    public GameObject Owned;
    public GameObject MarketOwned;
    public Renderer Icon;

    [HideInInspector]
    public PowerUpStoreView.PowerUp PowerUp;

    public void Setup()
    {
        bool owned = RunnerSaveGame.PowerUpOwned(PowerUp.Id);
        if (PowerUp.MarketPurchase)
        {
            BuyButton.gameObject.SetActive(!owned);
            EquipButton.gameObject.SetActive(false);
            Owned.SetActive(owned);
            MarketOwned.SetActive(owned);
            Price.gameObject.SetActive(!owned);
            // Jumping to the owned or unowned frame is skipped while the purchase animation plays,
            // so it is not cut short.
            if(!IsPlayingSequence("Purchase"))
            {
                if (owned)
                {
                    GoToLastFrame("Purchase");
                }
                else
                {
                    GoToFirstFrame("Purchase");
                }
            }
            BuyButton.Click = () =>
            {
                RunCoroutine(BuyWithMarket());
            };
            var item = StoreManager.Instance.FindItem(PowerUp.Id);
            // Falls back to the localized Unavailable text when the store has no item or no market
            // price for this id.
            Price.text = item != null && !string.IsNullOrEmpty(item.MarketPrice) ? item.MarketPrice : I2.Loc.ScriptLocalization.Unavailable;
        }
        else
        {
            // Coin items show the equip toggle only once owned, and its active state mirrors the
            // saved equipped id.
            bool equipped = RunnerSaveGame.PowerUpEquip == PowerUp.Id;
            BuyButton.gameObject.SetActive(!owned);
            EquipButton.gameObject.SetActive(owned);
            Owned.SetActive(owned);
            MarketOwned.SetActive(false);
            Price.gameObject.SetActive(!owned);
            EquipButton.Active = equipped;
            if (!IsPlayingSequence("Purchase"))
            {
                if (owned)
                {
                    GoToLastFrame("Purchase");
                }
                else
                {
                    GoToFirstFrame("Purchase");
                }
            }
            EquipButton.Click = Equip;
            BuyButton.Click = () =>
            {
                RunCoroutine(Buy());
            };
            // Formatted with group separators for the current localization culture; for example,
            // 1500 shows as 1,500 in English.
            Price.text = PowerUp.Price.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);
        }
    }

    private IEnumerator Buy()
    {
        // An item that is already owned is never charged again.
        if (RunnerSaveGame.PowerUpOwned(PowerUp.Id))
        {
            yield break;
        }
        // When coins are short, opens the coin store and waits until the store closes or the
        // balance covers the price. If the store is still open at that point, Back closes it.
        if (RunnerSaveGame.TotalCoins < PowerUp.Price)
        {
            Gui2.Instance.CoinStoreView.ShowAnimated();
            while (Gui2.Instance.CoinStoreView.Visible && RunnerSaveGame.TotalCoins < PowerUp.Price)
            {
                yield return TickerWait.ForUpdate();
            }
            if (Gui2.Instance.CoinStoreView.Visible)
            {
                Gui2.Instance.BackButtonView.Back();
            }
        }
        // Re-checks the balance, so closing the coin store without buying ends here with nothing
        // spent.
        if (RunnerSaveGame.TotalCoins >= PowerUp.Price)
        {
            RunnerSaveGame.SpendCoins(PowerUp.Price);
            Gui2.Instance.CurrencyCounterView.PlayCoinPurchase();
            Play("Purchase");
            RunnerSaveGame.SetPowerUpOwned(PowerUp.Id, true);
            // Clears every entry's equip toggle first, so the new purchase becomes the only
            // equipped power-up.
            Gui2.Instance.PowerUpStoreView.UnequipAll();
            RunnerSaveGame.PowerUpEquip = PowerUp.Id;
            MainAudio.PlaySound("GUI " + PowerUp.Id + " Equip");
            Setup();
        }
    }

    private IEnumerator BuyWithMarket()
    {
        yield return TickerWait.ForCoroutine(
            StoreManager.Instance.BuyMarketItem(PowerUp.Id));
        // Refreshes after the market purchase coroutine ends, whatever its outcome.
        UpdateWithMarketState();
    }

    public void UpdateWithMarketState()
    {
        if (PowerUp.MarketPurchase)
        {
			// Plays the purchase animation once ownership is recorded; Setup then skips its frame
			// jump because that sequence is playing.
			if (RunnerSaveGame.PowerUpOwned (PowerUp.Id)) {
				Play ("Purchase");
			}

			Setup ();
        }
    }

    private void Equip()
    {
        // When turning on, all toggles are cleared first so only this one ends up active.
        if(!EquipButton.Active)
        {
            Gui2.Instance.PowerUpStoreView.UnequipAll();
        }
        EquipButton.Active = !EquipButton.Active;
        if (EquipButton.Active)
        {
            RunnerSaveGame.PowerUpEquip = PowerUp.Id;
            MainAudio.PlaySound("GUI " + PowerUp.Id + " Equip");
        }
        else
        {
            // Turning off clears the saved id only if it still names this item.
            if (RunnerSaveGame.PowerUpEquip == PowerUp.Id)
            {
                RunnerSaveGame.PowerUpEquip = string.Empty;
            }
        }
    }
}
