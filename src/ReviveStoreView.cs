/// <summary>
/// Store view for revive packs: it gives StoreView the six revive market item ids and shows the
/// saved revive count with the current culture's group separators.
/// </summary>
public class ReviveStoreView : StoreView
{
    string[] marketItems = new string[] { StoreManager.Revives20Pack, StoreManager.Revives80Pack,
        StoreManager.Revives400Pack, StoreManager.Revives1000Pack, StoreManager.Revives2500Pack, StoreManager.Revives6000Pack};

    protected override string[] MarketItems
    {
        get
        {
            return marketItems;
        }
    }

    protected override void UpdateTotal()
    {
        TotalText.text = RunnerSaveGame.Revives.ToString("N0", I2.Loc.LocalizationManager.CurrentCulture);
    }
}
