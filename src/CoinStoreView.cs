/*
 * Feeds the six coin pack ids, in display order, to the StoreView base, and shows the saved coin
 * total with group separators in the current localization culture.
 */
using I2.Loc;

public class CoinStoreView : StoreView
{
    private string[] marketItems = new string[]{
        StoreManager.Coins1000Pack,
        StoreManager.Coins5000Pack,
        StoreManager.Coins20000Pack,
        StoreManager.Coins50000Pack,
        StoreManager.Coins120000Pack,
        StoreManager.Coins250000Pack
    };

    protected override string[] MarketItems { get { return marketItems; } }

    protected override void UpdateTotal()
    {
        TotalText.text = RunnerSaveGame.TotalCoins.ToString("N0", LocalizationManager.CurrentCulture);
    }
}
