/*
 * Base for store screens that list six market packs. Subclasses supply the six market ids in
 * MarketItems and may override UpdateTotal. ShowAnimated pushes the back-button stack, plays the
 * intro and registers OnAvailable with StoreManager. When the store reports it is available, the
 * buttons are configured from the currency packs; otherwise the unavailable panel shows.
 * HideAnimated unregisters the callback, and ShowForTutorial configures the buttons at once
 * without waiting.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public abstract class StoreView : Gui2View
{
    private enum State {
        Updating,
        Available,
        Unavailable
    }

	public GameObject Unavailable;
	public GameObject Updating;

    public StoreItemView[] ItemButtons;
    public TextMeshPro TotalText;
    public Animation TotalPurchaseAnimation;
	/// <summary>
	/// Starts as Updating; OnAvailable sets it, and the intro's completion callback reads it to
	/// decide whether to play "LoadingOut".
	/// </summary>
	State state;

    protected abstract string[] MarketItems { get; }

	protected override void Start()
	{
		base.Start();

		Unavailable.SetActive(false);

		state = State.Updating;
		Updating.SetActive(true);
    }

    void UpdateStoreItems(List<StoreItem> items = null) {
        if(items == null) {
            items = StoreManager.Instance.CurrencyPacks;
        }

        // An empty pack list is treated the same as an unavailable store.
        if(items.Count == 0) {
            StoreUnavailable();
            return;
        }

        // Exactly six buttons are required because the loop pairs buttons 0 to 5 with MarketItems
        // 0 to 5; MarketItems must also hold at least six ids.
        if(ItemButtons.Length != 6) {
            Debug.LogError("Set 6 item buttons for the store");
            StoreUnavailable();
            return;
        }


		for (int i = 0; i < 6; i++) {
			ConfigureButton(ItemButtons[i], items, MarketItems[i]);
		}
    }

    /// <summary>
    /// Finds the pack by a linear search on Id, where the first match wins; a missing id hides only
    /// that button and leaves the rest of the store working.
    /// </summary>
    void ConfigureButton(StoreItemView button, List<StoreItem> items, string marketId) {
        StoreItem pack = null;
        for(int i = 0; i<items.Count; i++) {
            if(items[i].Id == marketId) {
                pack = items[i];
                break;
            }
        }

        if(pack == null) {
            Debug.LogError("Can't find VirtualCurrencyPack with id "+marketId);
            button.gameObject.SetActive(false);
            return;
        }

		button.Amount.text = "x"+pack.CurrencyAmount.ToString("N0", LocalizationManager.CurrentCulture);

		// Until the first power-up tutorial is complete, only the designated free item shows a
		// price, the localized FREE text, and every other button shows a blank price.
		if (!RunnerSaveGame.FirstPowerupTutorialComplete)
		{
			if (marketId == GameVars.FirstPowerUpTutorialFreeItem)
			{
				button.Price.text = ScriptLocalization.FREE_;
			}
			else
			{
				button.Price.text = string.Empty;
			}
		}
		else
		{
			button.Price.text = pack.MarketPrice;
		}

        // The lambda captures pack and marketId and rereads the tutorial flag at click time. The
        // free item is granted through ApplyPurchase while the tutorial is unfinished; after that,
        // the same button starts the paid purchase coroutine.
        button.Click = () => {
            if (marketId == GameVars.FirstPowerUpTutorialFreeItem && !RunnerSaveGame.FirstPowerupTutorialComplete)
            {
                StoreManager.Instance.ApplyPurchase(pack, true);

                RunnerSaveGame.FirstPowerupTutorialComplete = true;
            }
            else
            {
                RunCoroutine(StoreManager.Instance.BuyMarketItem(pack.Id));
            }
        };
    }

	void ShowBackButton() {
		Gui2.Instance.BackButtonView.PushView(
			this,
			Gui2.Instance.SettingsView,
			Gui2.Instance.PowerUpStoreButtonView,
			Gui2.Instance.CounterView,
			Gui2.Instance.CoinCounterView,
			Gui2.Instance.PauseView,
			Gui2.Instance.CharacterSelectView,
			Gui2.Instance.PowerUpStoreView,
			Gui2.Instance.LoseView,
			Gui2.Instance.LoseWithVRView,
            Gui2.Instance.EndlessButtonView,
            Gui2.Instance.LevelsButtonView,
            Gui2.Instance.CurrencyCounterView
		);
	}

    public override void Show() {
        // The total is refreshed before the base Show makes the view visible.
        UpdateTotal();
        base.Show();
    }

	public override void ShowAnimated()
	{
        if(Visible) {
            return;
        }


        if(Gui2.Instance.BackButtonView.TopView == Gui2.Instance.CoinStoreView.Visible ||
            Gui2.Instance.BackButtonView.TopView == Gui2.Instance.ReviveStoreView.Visible) {
            Gui2.Instance.BackButtonView.Back();
        }

        ShowBackButton();
		Show();

        Pomelo.Analytics.LogEvent("StoreView:Show");

        MainAudio.PlaySound("GUI Coins Forw");

		// This callback runs after the intro; if availability arrived during it, "LoadingOut"
		// plays here, since OnAvailable skips it while the intro is still playing.
		Play("Intro",delegate { 
			if(state == State.Available) {
				Play ("LoadingOut");
			}
		});

		Gui2.Instance.CurrencyCounterView.HideAddButton();

        StoreManager.Instance.OnStoreAvailable(OnAvailable);
	}

    protected virtual void UpdateTotal() {}

    public void UpdateTotalAnimated() {
        UpdateTotal();
        TotalPurchaseAnimation.Play();
    }

    public void ShowForTutorial() {
        ShowBackButton();
        Pomelo.Analytics.LogEvent("StoreView:Show");
        Show();

        Play("Intro",delegate { 
            Play ("LoadingOut");
        });

        Gui2.Instance.CurrencyCounterView.HideAddButton();
        UpdateStoreItems();
    }

	void OnAvailable(bool available)
	{
		if(available) {
			state = State.Available;
			Updating.SetActive(false);

            UpdateStoreItems();

            // If the intro is still running, its completion callback plays "LoadingOut" instead.
            if(!IsPlayingSequence("Intro")) {
			    Play("LoadingOut");
            }
        } else {
			state = State.Unavailable;
			Updating.SetActive(false);

            StoreUnavailable();
        }
	}

	public override void HideAnimated() {
		base.HideAnimated();
        Pomelo.Analytics.LogEvent("StoreView:Hide");
        StoreManager.Instance.RemoveOnAvailable(OnAvailable);

		Gui2.Instance.CurrencyCounterView.ShowAddButton();
        MainAudio.PlaySound("GUI Coins Back");
	}

    void StoreUnavailable() {
        Updating.SetActive(false);
		Unavailable.SetActive(true);
        // Jumps the intro to its end, so the unavailable panel appears without waiting for the
        // animation.
        GoToLastFrame("Intro");
    }
}
