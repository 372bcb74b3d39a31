/*
 * Describes one store entry: an id, an optional currency grant with its amount, and a price
 * string, consumable unless set otherwise.
 */
using System;

public class StoreItem
{
    public string Id;
    public int CurrencyAmount;
    public string CurrencyId;
    public string Character;

    public string MarketPrice = string.Empty;

    public StoreItem()
    {
        Consumable = true;
    }

    public bool Consumable { get; set; }

    public bool IsCurrencyPack
    {
        // Any non-empty CurrencyId marks the item as a currency pack.
        get { return !String.IsNullOrEmpty(CurrencyId); }
    }

    public string Description
    {
        // The currency checks come first, so an item with the coin currency and 500 as its amount
        // reads as 500 Coins even if its Id is CoinDoubler. An item matching none of the checks
        // reads as Unknown.
        get
        {
            if (CurrencyId == StoreManager.CoinId)
            {
                return CurrencyAmount + " Coins";
            }
            if (CurrencyId == StoreManager.ReviveId)
            {
                return CurrencyAmount + " Revives";
            }
            if (Id == StoreManager.CoinDoubler)
            {
                return "CoinDoubler";
            }
            return "Unknown";
        }
    }
}
