/*
 * Wires the game to the Kongregate mobile API. OnEnable fills in the global, Swrve and Adjust
 * settings before Initialize and registers HandleKongregateEvent as the event listener. It also
 * supplies a callback that fills analytics common properties from the save game. Pause and resume
 * are forwarded to the API. HandleKongregateEvent reacts to window open and close, auth changes
 * and receipt verification, then acknowledges every event. Receipt ids registered through
 * WaitForReceiptVerification stay pending until a verification-completed event reports a final
 * status, which ReceiptStatus then serves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class KongregateIntegration : SingletonMonoBehaviour<KongregateIntegration>
{
    /// <summary>
    /// Sandbox drives both the API debug flag and the Adjust environment, which is "sandbox" when
    /// true and "production" otherwise.
    /// </summary>
    private static bool Sandbox = false;
    private static int KongGameID = 0;
    private static string KongMobileAPIKey = "YOUR_KONG_MOBILE_API_KEY";
    private static string AdjustAppToken = "none";
    private static string InstallEventToken = "none";
    private static string SaleEventToken = "none";
    private static string SessionEventToken = "none";
    private static int SwrveAppId = 0;
    private static string SwrveApiKey = "none";
    private string mAuthToken;
    private Stopwatch mPlayTimer;
    
    void OnEnable()
    {
        //Global settings
        KongregateAPI.Settings.WebEnabled = true;
        KongregateAPI.Settings.Debug = Sandbox;
        //Swrve settings
        KongregateAPI.Settings.SwrveAppId = SwrveAppId;
        KongregateAPI.Settings.SwrveApiKey = SwrveApiKey;
        KongregateAPI.Settings.SwrveConfig = new Dictionary<string, object> { { "swrve.senderId", "YOUR_SWRVE_SENDER_ID" } };
        //Adjust.io settings
        KongregateAPI.Settings.AdjustAppToken = AdjustAppToken;
        KongregateAPI.Settings.AdjustEnvironment = Sandbox ? "sandbox" : "production";
        KongregateAPI.Settings.AdjustEventTokenMap = new Dictionary<string, object> {
            { "install", InstallEventToken },
            { "sale", SaleEventToken },
            { "session", SessionEventToken }
        };
        //Initialize
        KongregateAPI api = KongregateAPI.Initialize(KongGameID, KongMobileAPIKey);
        
        //Event listeners
        api.SetEventListener("Global", "HandleKongregateEvent");
        api.OnResume();

        // The same dictionary is returned on every call, with its three keys overwritten from the
        // current save game, so it never grows.
        var commonProps = new Dictionary<string, object>();
        api.Analytics.SetCommonPropsCallback(() => {
                commonProps["tutorial_completed"] = RunnerSaveGame.GetLevel(0).Completed;
                commonProps["soft_currency_balance"] = RunnerSaveGame.TotalCoins;
                commonProps["hard_currency_balance"] = RunnerSaveGame.Revives;
            return commonProps;
        });
        
        api.Mobile.ButtonSetNativeRendering(false);
        api.Mobile.ButtonHide();

    }

    bool mRecentPurchase = false;
    bool mKongregateWindowOpen = false;

    void OnApplicationPause(bool pausing)
    {
        UnityEngine.Debug.Log("OnApplicationPause: " + pausing);
        KongregateAPI api = KongregateAPI.GetAPI();
        if (pausing)
        {
            api.OnPause();
        }
        else
        {
            api.OnResume();

            if (mKongregateWindowOpen)
            {
            }
        }
    }

    /// <summary>
    /// Pending receipts, keyed by transaction id, kept until the API reports a status other than
    /// "PROCESSING".
    /// </summary>
    private Dictionary<string, object> mTransactionsInVerification = new Dictionary<string, object>();
    private Dictionary<string, string> transactionStatus = new Dictionary<string, string>();
    public void WaitForReceiptVerification(string id, object receipt)
    {
        mTransactionsInVerification[id] = receipt;
    }

    /// <summary>
    /// Any id without a final status reports "PROCESSING", including ids never passed to
    /// WaitForReceiptVerification.
    /// </summary>
    public string ReceiptStatus(string id)
    {
        string status;
        if (!transactionStatus.TryGetValue(id, out status))
        {
            status = "PROCESSING";
        }

        return status;
    }

    void HandleKongregateEvent(string eventName)
    {
        UnityEngine.Debug.Log("HandleKongregateEvent: " + eventName);

        KongregateAPI api = KongregateAPI.GetAPI();

        switch (eventName)
        {
            case "KONG_API_EVENT_READY":
                UnityEngine.Debug.Log("Kongregate API is ready");
                UnityEngine.Debug.Log("Kongregate Auto props as JSON: " + api.Analytics.GetAutoPropertiesJSON());

                break;
            case "KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED":
                long userId = api.Services.GetUserId();
                string gameAuthToken = api.Services.GetGameAuthToken();
                bool isGuest = api.Services.IsGuest();
                UnityEngine.Debug.Log("user " + userId + " " + (isGuest ? "is" : "is not") + " a guest");
                // Only whether the token is empty is logged, not its value.
                UnityEngine.Debug.Log("game auth has changed" + (string.IsNullOrEmpty(gameAuthToken) ? " (empty)" : ""));
                break;
            case "KONG_API_EVENT_OPENING_KONGREGATE":
                UnityEngine.Debug.Log("Kongregate Window is opening - pausing logic and sound");
                mKongregateWindowOpen = true;
                // On devices flagged as low on memory, audio data is unloaded while the window
                // covers the game and loaded again when it closes.
                if (Performance.LowMemoryDevice)
                {
                    SingletonMonoBehaviour<MainAudio>.Instance.UnloadAudioData();
                }
                break;
            case "KONG_API_EVENT_CLOSED_KONGREGATE":
                UnityEngine.Debug.Log("Kongregate Window is closed - resuming logic and sound");
                mKongregateWindowOpen = false;
                
                if (Performance.LowMemoryDevice)
                {
                    SingletonMonoBehaviour<MainAudio>.Instance.LoadAudioData();
                }

                // The coin bonus is granted once, because the flag is stored in the save game. It
                // needs a signed-in, non-guest player with a non-empty game auth token at the
                // moment the window closes.
                if (!RunnerSaveGame.KongregateIncentiveGiven && !api.Services.IsGuest() && !string.IsNullOrEmpty(api.Services.GetGameAuthToken()))
                {
                    RunnerSaveGame.KongregateIncentiveGiven = true;
                    Gui2.Instance.CurrencyCounterView.PlayCoinAddStore();
                    MainAudio.PlaySound("SFX Purchase Coins");
                    RunnerSaveGame.AddCoinsStore(GameVars.KongregateIncentiveCoins);
                }
                break;
            case "KONG_API_EVENT_SERVICE_UNAVAILABLE":
                UnityEngine.Debug.Log("Kongregate Service Unavailable");
                break;
            case "KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED":
                UnityEngine.Debug.Log("A receipt has finished verification");

                // The pending set is rebuilt into a new dictionary rather than trimmed in place,
                // because removing keys from a Dictionary while enumerating its Keys throws
                // InvalidOperationException.
                var remainingTransactions = new Dictionary<string, object>();
                foreach (var transactionId in mTransactionsInVerification.Keys)
                {
                    var status = api.Mtx.ReceiptVerificationStatus(transactionId);
                    if (status != "PROCESSING")
                    {
                        UnityEngine.Debug.Log("Verification for " + transactionId + " is " + status);
                        transactionStatus[transactionId] = status;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Still waiting on verification for " + transactionId);
                        remainingTransactions[transactionId] = mTransactionsInVerification[transactionId];
                    }
                }
                mTransactionsInVerification = remainingTransactions;
                break;
        }

        // Runs for every event name, including those the switch does not handle.
        api.MessageReceived(eventName);
    }
}
