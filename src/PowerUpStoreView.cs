/*
 * Builds the power-up store list and shows or hides it together with its entries. Awake defines
 * four power-ups. Start clones the ItemBase entry for each one after the first and stacks the
 * entries by ItemDelta. It then fills in texts, icons and coin prices from GameVars, and binds
 * restore only in the editor and on iPhone. Entries call UnequipAll before equipping, and a
 * restore refreshes each entry's market state.
 */
using System.Collections;
using UnityEngine;

public class PowerUpStoreView : Gui2View
{
    /// <summary>
    /// Offset between consecutive entries in parent-local space; with the default, entry two sits
    /// at entry one plus (0, 2, 0).
    /// </summary>
    public UnityEngine.Vector3 ItemDelta = new UnityEngine.Vector3(0f, 2f, 0f);
    public Gui2Button RestoreButton;
    public GameObject RestoreButtonPad;
    public PowerUpStoreItemView ItemBase;

    private PowerUpStoreItemView[] items;

    public class PowerUp
    {
        public string Title;
        public string Description;
        public int Price;
        public bool MarketPurchase;
        public string Id;
    }

    private PowerUp[] powerUps;

    protected override void Awake()
    {
		// Only the coin doubler is a market purchase; the other three get their coin prices in
		// Start.
		powerUps = new PowerUp[] 
		{
            new PowerUp  { 
                Title = I2.Loc.ScriptLocalization.COINDOUBLER, 
                Description = I2.Loc.ScriptLocalization.CoinDoublerDescription, 
                Price = 5,
                MarketPurchase = true,
                Id = StoreManager.CoinDoubler
            },
			new PowerUp { 
                Title = I2.Loc.ScriptLocalization.BALLISTICS, 
                Description = I2.Loc.ScriptLocalization.BallisticsDescription, 
                Id = "Ballistics" },
			new PowerUp { 
                Title = I2.Loc.ScriptLocalization.DIVE, 
                Description = I2.Loc.ScriptLocalization.DiveDescription, 
                Id = "Dive" },
			new PowerUp { 
                Title = I2.Loc.ScriptLocalization.SLOWMO, 
                Description = I2.Loc.ScriptLocalization.SlowMoDescription, 
                Id = "SlowMo" },
		};
		base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        items = new PowerUpStoreItemView[powerUps.Length];
        // The scene's ItemBase becomes the first entry, and the rest are clones of it.
        items[0] = ItemBase;
        for (int i = 0; i < items.Length; i++)
        {
			// Ids not listed here keep their Awake price, so the coin doubler keeps 5.
			switch (powerUps [i].Id) {
			case "Ballistics":
				powerUps [i].Price = GameVars.BallisticsPrice;
				break;
			case "Dive":
				powerUps [i].Price = GameVars.DivePrice;
				break;
			case "SlowMo":
				powerUps [i].Price = GameVars.SlowMoPrice;
				break;
			}
            if (i > 0)
            {
                items[i] = Instantiate(ItemBase.gameObject).GetComponent<PowerUpStoreItemView>();
                // Each clone copies the parent and scale of the previous entry and takes its
                // position plus ItemDelta, so the fourth entry ends up three deltas from ItemBase.
                items[i].transform.parent = items[i - 1].transform.parent;
                items[i].transform.localPosition = items[i - 1].transform.localPosition + ItemDelta;
                items[i].transform.localScale = items[i - 1].transform.localScale;
            }
            items[i].Title.text = powerUps[i].Title;
            items[i].Description.text = powerUps[i].Description;
            items[i].PowerUp = powerUps[i];
            // Icons are matched by index; entries past the end of Icons keep the texture they were
            // cloned with.
            if(i < Icons.Length)
            {
                items[i].Icon.material.mainTexture = Icons[i];
            }
        }
        // Outside the editor and iPhone, the restore button's pad is hidden and no handler is
        // bound.
        if (Application.isEditor || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            RestoreButton.Click = () =>
            {
                RunCoroutine(RestoreTransactions());
            };
        }
        else
        {
            RestoreButtonPad.SetActive(false);
        }
    }

    private IEnumerator RestoreTransactions()
    {
        yield return TickerWait.ForCoroutine(
            StoreManager.Instance.RestoreTransactions());
        // Every entry is refreshed, but UpdateWithMarketState changes only market entries.
        foreach (var item in items)
        {
            item.UpdateWithMarketState();
        }
    }

    public override void ShowAnimated()
    {
        // Saving this flag turns off the new marker on the store button at its next Show.
        RunnerSaveGame.PowerUpStoreOpened = true;
        Gui2.Instance.BackButtonView.PushView(this, Gui2.Instance.SettingsView, Gui2.Instance.PowerUpStoreButtonView, Gui2.Instance.CounterView,
            Gui2.Instance.CoinCounterView, Gui2.Instance.PauseView, Gui2.Instance.EndlessButtonView, Gui2.Instance.LevelsButtonView, Gui2.Instance.EventButtonView);
        Show();
        Play("Intro");
        for (int i = 0; i < items.Length; i++)
        {
            // Each entry is set up again on every show, so ownership and equip changes made
            // elsewhere appear.
            items[i].Setup();
            items[i].Play("Intro");
        }
        MainAudio.PlaySound("GUI PowerUp Forw");
    }

    public override void HideAnimated()
    {
        base.HideAnimated();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].Play("Outro");
        }
        MainAudio.PlaySound("GUI PowerUp Back");
    }

    /// <summary>
    /// Only clears the toggles; callers set the saved equipped id themselves.
    /// </summary>
    public void UnequipAll()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].EquipButton.Active = false;
        }
    }

    public Texture2D[] Icons;
}
