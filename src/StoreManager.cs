/*
 * Sells currency packs, a coin doubler and a character through the Kongregate web store and
 * credits what the player owns. Start collects the currency packs and begins initialization, which
 * waits for the web API, fills prices, tells availability listeners and sweeps the user's
 * inventory once. A purchase leaves through browser script calls, and the page answers by
 * SendMessage to the callback methods here. Those callbacks move the shared transaction state that
 * ResolveTransaction polls, and items they confirm are granted by ApplyPurchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

public class StoreManager : SingletonMonoBehaviour<StoreManager>
{

	public static string CoinId = "currency_coin";
	public static string ReviveId = "currency_revive";

	public static string KongregateApiKey = "YOUR_KONGREGATE_API_KEY";

	public static string Revives20Pack = "com.telletro.bulletboy.t01_hard";
	public static string Revives80Pack = "com.telletro.bulletboy.t03_hard";
	public static string Revives400Pack = "com.telletro.bulletboy.t10_hard";
	public static string Revives1000Pack = "com.telletro.bulletboy.t20_hard";
	public static string Revives2500Pack = "com.telletro.bulletboy.t40_hard";
	public static string Revives6000Pack = "com.telletro.bulletboy.t56_hard";
	public static string Coins1000Pack = "com.telletro.bulletboy.t01_soft";
	public static string Coins5000Pack = "com.telletro.bulletboy.t04_soft";
	public static string Coins20000Pack = "com.telletro.bulletboy.t10_soft";
	public static string Coins50000Pack = "com.telletro.bulletboy.t20_soft";
	public static string Coins120000Pack = "com.telletro.bulletboy.t40_soft";
	public static string Coins250000Pack = "com.telletro.bulletboy.t56_soft";
	public static string CoinDoubler = "com.telletro.bulletboy.t05_perm";
	public static string TurkeyCharacter = "com.telletro.bulletboy.t01_perm_turkey";
	
	/// <summary>
	/// Catalog of every product. Store identifiers returned by the web API are matched to these
	/// entries by Id, and InitializeCoroutine overwrites each entry's MarketPrice.
	/// </summary>
	public List<StoreItem> Items = new List<StoreItem>() {
		new StoreItem() { Id = CoinDoubler, Consumable = false},
		new StoreItem() { Id = TurkeyCharacter, Consumable = false, Character = "Turkey"},
		new StoreItem() { Id = Revives20Pack, CurrencyAmount = 20, CurrencyId = ReviveId},
		new StoreItem() { Id = Revives80Pack, CurrencyAmount = 80, CurrencyId = ReviveId},
		new StoreItem() { Id = Revives400Pack, CurrencyAmount = 400, CurrencyId = ReviveId},
		new StoreItem() { Id = Revives1000Pack, CurrencyAmount = 1000, CurrencyId = ReviveId},
		new StoreItem() { Id = Revives2500Pack, CurrencyAmount = 2500, CurrencyId = ReviveId},
		new StoreItem() { Id = Revives6000Pack, CurrencyAmount = 6000, CurrencyId = ReviveId},
		new StoreItem() { Id = Coins1000Pack, CurrencyAmount = 1000, CurrencyId = CoinId},
		new StoreItem() { Id = Coins5000Pack, CurrencyAmount = 5000, CurrencyId = CoinId},
		new StoreItem() { Id = Coins20000Pack, CurrencyAmount = 20000, CurrencyId = CoinId},
		new StoreItem() { Id = Coins50000Pack, CurrencyAmount = 50000, CurrencyId = CoinId},
		new StoreItem() { Id = Coins120000Pack, CurrencyAmount = 120000, CurrencyId = CoinId},
		new StoreItem() { Id = Coins250000Pack, CurrencyAmount = 250000, CurrencyId = CoinId},
	};
	
	/// <summary>
	/// Filled in Start with the Items entries whose IsCurrencyPack is true; it is empty before
	/// that.
	/// </summary>
	public List<StoreItem> CurrencyPacks = new List<StoreItem>();

	/// <summary>
	/// Items waiting for ApplyConfirmedPurchases; UseItemsInInventory fills it and every grant pass
	/// clears it, so nothing here is credited twice.
	/// </summary>
	List<StoreItem> confirmedItems = new List<StoreItem>();

	private enum State
	{
		Initializing,
		BillingUnsuported,
		Available
	}
	
	private enum TransactionState
	{
		NoTransaction,
		Started,
		WaitingConfirmation,
		Successful,
		Cancelled,
		Failed
	}
	
	private State state;
	/// <summary>
	/// ResolveTransaction polls this while the browser callbacks change it; only NoTransaction lets
	/// a new purchase or restore begin.
	/// </summary>
	private TransactionState transactionState;
	private List<System.Action<bool>> OnAvailable = new List<System.Action<bool>>();

	/// <summary>
	/// Currency packs are gathered before initialization, so the list is ready when availability is
	/// reported.
	/// </summary>
	protected override void Start()
	{
		foreach(var item in Items) {
			if (item.IsCurrencyPack) CurrencyPacks.Add(item);
		}
		base.Start();
		Initialize();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Destroy();
	}

	private void OnBillingSupported ()
	{
		state = State.Available;
		CallOnAvailable(true);
	}
	
	private void OnBillingNotSupported ()
	{
		state = State.BillingUnsuported;
		CallOnAvailable(false);
	}
	
	private void OnUnexpectedErrorInStore (string error)
	{
	}

	/// <summary>
	/// Each waiting listener gets the result once, then the list is emptied so a later call does
	/// not repeat it.
	/// </summary>
	private void CallOnAvailable(bool available)
	{
		foreach (var action in OnAvailable)
		{
			action(available);
		}
		OnAvailable.Clear();
	}
	
	/// <summary>
	/// If availability is already decided the callback runs at once with it; it is added to the
	/// waiting list either way, and RemoveOnAvailable takes it off.
	/// </summary>
	public void OnStoreAvailable (System.Action<bool> onAvailable)
	{
		if (state == State.Available)
		{
			onAvailable(true);
		}
		else if (state == State.BillingUnsuported)
		{
			onAvailable(false);
		}
		
		OnAvailable.Add(onAvailable);
	}
	
	public void RemoveOnAvailable (System.Action<bool> onAvailable)
	{
		OnAvailable.Remove(onAvailable);
	}
	
	/// <summary>
	/// Coin and revive packs add CurrencyAmount to the matching saved balance, play feedback and
	/// log an iap_attempts event as a soft or hard currency change. The coin doubler is saved as an
	/// owned power-up under its product id, and other items with a Character mark that character
	/// owned; anything else is only logged.
	/// </summary>
	public void ApplyPurchase (StoreItem item, bool tutorial = false)
	{
		Debug.Log ("ApplyPurchase " + item.Id + " consumable: " + item.Consumable);
		if (item.IsCurrencyPack)
		{
			if (item.CurrencyId == CoinId)
			{
				Gui2.Instance.CurrencyCounterView.PlayCoinAddStore();
				MainAudio.PlaySound("SFX Purchase Coins");
				RunnerSaveGame.AddCoinsStore(item.CurrencyAmount);
				Gui2.Instance.CoinStoreView.UpdateTotalAnimated();
				
				KongregateAPI.GetAPI().Analytics.AddEvent("iap_attempts", new Dictionary<string, object> 
				                                          {
				    {"type", item.Description },
					{"soft_currency_change", item.CurrencyAmount },
				});
			}
			else if (item.CurrencyId == ReviveId)
			{
				Gui2.Instance.CurrencyCounterView.PlayReviveAddStore();
				RunnerSaveGame.AddRevives(item.CurrencyAmount);
				MainAudio.PlaySound("SFX Life Purchase");
				Gui2.Instance.ReviveStoreView.UpdateTotalAnimated();

				KongregateAPI.GetAPI().Analytics.AddEvent("iap_attempts", new Dictionary<string, object> 
				                                          {
				    {"type", item.Description },
					{"hard_currency_change", item.CurrencyAmount },
				});
			}
		}
		else if (item.Id == CoinDoubler)
		{
			MainAudio.PlaySound("SFX Purchase Coins");
			RunnerSaveGame.SetPowerUpOwned (CoinDoubler, true);
		}
		else if (!string.IsNullOrEmpty (item.Character))
		{
			MainAudio.PlaySound("SFX Life Purchase");
			RunnerSaveGame.SetCharacterOwned (item.Character, true);
		}
	}
	
	/// <summary>
	/// Linear search returning the first entry whose Id equals id exactly, or null.
	/// </summary>
	public StoreItem FindItem (string id)
	{
		for (var i = 0; i < Items.Count; i ++)
		{
			if (id == Items[i].Id)
			{
				return Items[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same search keyed on Character, or null when no entry has that character.
	/// </summary>
	public StoreItem FindCharacterItem (string id)
	{
		for (var i = 0; i < Items.Count; i ++)
		{
			if (id == Items[i].Character)
			{
				return Items[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Refuses to start while a transaction is active, then opens the browser purchase, records
	/// analytics and waits on ResolveTransaction until a callback settles the state.
	/// </summary>
	public IEnumerator BuyMarketItem (string id)
	{
		if (transactionState != TransactionState.NoTransaction)
		{
			Debug.LogError ("Tried to start two transactions at once");
			yield break;
		}

		KongregateAPI kongregate = KongregateAPI.GetAPI();

		PlatformStartPurchase (id);
		
		kongregate.Analytics.StartPurchase(id, 1, new Dictionary<string, object>());
		
		var item = FindItem(id);
		if (item != null)
		{
			kongregate.Analytics.AddEvent("iap_attempts", new Dictionary<string, object> 
		    {
				{"type", item.Description }
			});
		}

		yield return TickerWait.ForCoroutine(ResolveTransaction(true));
	}
	
	public IEnumerator RestoreTransactions ()
	{
		if (transactionState != TransactionState.NoTransaction)
		{
			Debug.LogError ("Tried to start two transactions at once");
			yield break;
		}

		PlatformRestoreTransactions();

		yield return TickerWait.ForCoroutine(ResolveTransaction(false));
	}
	
	/// <summary>
	/// Marks the transaction Started and polls every render update until a callback changes it:
	/// KongregateStorePurchaseFail sets Cancelled, and the sweep after
	/// KongregateStorePurchaseSuccess sets Successful or Failed. It then grants confirmed items,
	/// shows an error only for Failed and resets to NoTransaction.
	/// </summary>
	public IEnumerator ResolveTransaction (bool finishPurchase)
	{
		Debug.Log ("Transaction started");
		
		Gui2.Instance.StoreProcessView.ShowAnimated();
		
		transactionState = TransactionState.Started;
		
		var fields = new Dictionary<string, object>();

		while(transactionState == TransactionState.Started)
		{
			yield return TickerWait.ForRenderUpdate();
		}
		
		Debug.Log ("Transaction after start: " + transactionState);

		if(transactionState == TransactionState.WaitingConfirmation)
		{
			yield return TickerWait.ForCoroutine(PlatformReceiptValidation(fields, finishPurchase));
		}

		Debug.Log ("Transaction after waitingConfirmation: " + transactionState + " confirmed items: " + confirmedItems.Count);
		
		ApplyConfirmedPurchases ();
		
		if(transactionState == TransactionState.Failed)
		{
			Gui2.Instance.StoreProcessView.StoreError(string.Empty);
		} 
		else
		{
			Gui2.Instance.StoreProcessView.HideAnimated();
		}

		PlatformFinishPendingTransactions();

		Debug.Log ("Transaction end " + transactionState);
		
		transactionState = TransactionState.NoTransaction;
	}
	
	/// <summary>
	/// Null entries are skipped, and the list is cleared afterwards so each item is granted once.
	/// </summary>
	private void ApplyConfirmedPurchases ()
	{
		foreach (var confirmed in confirmedItems)
		{
			if (confirmed != null) ApplyPurchase(confirmed);
		}
		confirmedItems.Clear();
	}
	
	private string[] ListProductIds ()
	{
		var ids = new string[Items.Count];
		for (var i = 0; i < Items.Count; i ++)
		{
			ids[i] = Items[i].Id;
		}
		return ids;
	}
	
	private void Initialize ()
	{
		RunCoroutine(InitializeCoroutine ());
	}
	
	/// <summary>
	/// Polls each frame until the web API exists and is Loaded. Guests and sessions without a game
	/// auth token get billing not supported. Otherwise a price of 10 for an item's lowercased id
	/// becomes "10 Kreds" and a missing id becomes "N/A"; listeners then hear the store is
	/// available and owned items are swept and granted.
	/// </summary>
	private IEnumerator InitializeCoroutine()
	{
		while(!SingletonMonoBehaviour<KongregateWebAPI>.HasInstance() || !SingletonMonoBehaviour<KongregateWebAPI>.Instance.Loaded)
		{
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		if (SingletonMonoBehaviour<KongregateWebAPI>.Instance.Guest || string.IsNullOrEmpty(SingletonMonoBehaviour<KongregateWebAPI>.Instance.GameAuthToken))
		{
			OnBillingNotSupported();
			yield break;
		}
		
		foreach (var item in Items)
		{
			int price;
			if (KongregateWebItems.Prices.TryGetValue(item.Id.ToLower(), out price))
			{
				item.MarketPrice = price + " Kreds";
			}
			else
			{
				item.MarketPrice = "N/A";
			}
		}
		OnBillingSupported();
		RunCoroutine(UseItemsInInventory(ApplyConfirmedPurchases, null));
	}
	
	private void Destroy ()
	{
	}
	
	private void PlatformStartPurchase (string id)
	{
		// Backslashes are doubled before quotes are escaped, so the id stays inside the
		// single-quoted script literals: a'b becomes a\'b.
		var safeId = (id ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
		// The page answers by SendMessage to the object named Global, calling
		// KongregateStorePurchaseSuccess or KongregateStorePurchaseFail with the same id.
		Application.ExternalEval (
			"kongregate.mtx.purchaseItems(['" + safeId + "'], function(result) {" +
			"if (result.success) {" +
			"kongregateUnitySupport.getUnityObject().SendMessage('Global', 'KongregateStorePurchaseSuccess', '" + safeId + "');" +
			"} else {" +
			"kongregateUnitySupport.getUnityObject().SendMessage('Global', 'KongregateStorePurchaseFail', '" + safeId + "');" +
			"}" +
			"});");
	}
	
	private void PlatformRestoreTransactions ()
	{
	}
	
	private void PlatformFinishPendingTransactions ()
	{
	}
	
	private IEnumerator PlatformReceiptValidation (Dictionary<string, object> fields, bool finishPurchase)
	{
		yield break;
	}

	/// <summary>
	/// The inventory sweep both queues the bought item and ends the transaction as Successful or
	/// Failed, which releases ResolveTransaction.
	/// </summary>
	void KongregateStorePurchaseSuccess (string id)
	{
		Debug.Log ("KongregateStorePurchaseSuccess: " + id);
		RunCoroutine(UseItemsInInventory(
			() => {transactionState = TransactionState.Successful;},
			() => {transactionState = TransactionState.Failed;}));
	}

	/// <summary>
	/// Clears the last reply, asks the page for the user's item list and polls until
	/// KongregateUserItemListResult stores it; a reply without a true success calls fail. Each
	/// listed item found by FindItem is queued, consumables only after their use_item request
	/// succeeds, and success runs at the end.
	/// </summary>
	IEnumerator UseItemsInInventory(System.Action success, System.Action fail)
	{
		userItemsResult = null;
		
		Application.ExternalEval (
			"kongregate.mtx.requestUserItemList(null, function (result) {" +
			"kongregateUnitySupport.getUnityObject().SendMessage('Global', 'KongregateUserItemListResult', JSON.stringify(result));" +
			"});");
		
		
		while(userItemsResult == null)
		{
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		
		Debug.Log ("User Item List: " + userItemsResult);

		var result = Json.Deserialize(userItemsResult) as Dictionary<string, object>;

		if(result == null || !result.ContainsKey("success") || !(bool)result["success"])
		{
			Debug.LogError("requestUserItemList error: " + userItemsResult);
			if(fail != null) fail();
			yield break;
		}
		
		// data must be a list of objects, each carrying identifier and id fields.
		var items = ((List<object>)result["data"]).Cast<Dictionary<string, object>>().ToList();

		foreach(var item in items)
		{
			var identifier = (string) item["identifier"];
			StoreItem storeitem = StoreManager.Instance.FindItem(identifier);

			if(storeitem == null) continue;

			//consume consumable items
			if(storeitem.Consumable)
			{
				WWWForm form = new WWWForm ();
				form.AddField("api_key", KongregateApiKey);
				form.AddField("game_auth_token", KongregateWebAPI.Instance.GameAuthToken);
				form.AddField("user_id", KongregateWebAPI.Instance.UserId);
				// The unbox to long matches how MiniJSON returns JSON integers; the value is then
				// narrowed to int.
				form.AddField("id", (int) (long) item["id"]);
				
				var www = new WWW("https://api.kongregate.com/api/use_item.json", form);
				
				while (!www.isDone)
				{
					yield return TickerWait.ForUpdate(TickerPriority.First);
				}
				
				if(www.error != null)
				{
					Debug.LogError("use_item error: " + www.error);
				}
				else
				{
					var useresult = Json.Deserialize(www.text) as Dictionary<string, object>;
					
					if(useresult != null && useresult.ContainsKey ("success") && (bool)useresult["success"])
					{
						confirmedItems.Add (storeitem);
					}
					else
					{
						Debug.LogError("use_item error 2: " + www.text);
					}
				}
			}
			else //keep the rest but add to cinfirmedItems
			{
				confirmedItems.Add (storeitem);
			}
		}
		
		if(success != null) success();
	}

	/// <summary>
	/// Null means no reply yet; UseItemsInInventory resets it before each request.
	/// </summary>
	string userItemsResult;
	
	void KongregateUserItemListResult (string json)
	{
		userItemsResult = json;
	}

	/// <summary>
	/// Setting Cancelled ends ResolveTransaction's wait without granting anything.
	/// </summary>
	void KongregateStorePurchaseFail (string id)
	{
		Debug.Log ("KongregateStorePurchaseFail: " + id);
		transactionState = TransactionState.Cancelled;
	}
}
