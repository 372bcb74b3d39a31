// Stand-in for the portal's mobile SDK (KongregateAPI): the page's signed-in user (or a guest); analytics events and stats recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class KongregateAPI
{
	public static class Settings
	{
		public static bool WebEnabled;
		public static bool Debug;
		public static int SwrveAppId;
		public static string SwrveApiKey;
		public static Dictionary<string, object> SwrveConfig;
		public static string AdjustAppToken;
		public static string AdjustEnvironment;
		public static Dictionary<string, object> AdjustEventTokenMap;
	}

	/// <summary>What the SDK was sent: "event name {json}" and "stat name value", in order.</summary>
	public static readonly List<string> Recorded = new List<string>();

	static KongregateAPI api;
	string listenerObject, listenerMethod;

	static KongregateAPI()
	{
		Engine.OnReset += () => { api = null; Recorded.Clear(); };
	}

	public static KongregateAPI Initialize(long gameId, string apiKey)
	{
		api = new KongregateAPI();
		UnityEngine.Debug.Log("KongregateAPI: initialised for game " + gameId + " (stand-in: nothing sent)");
		return api;
	}

	public static KongregateAPI GetAPI()
	{
		return api ?? (api = new KongregateAPI());
	}

	public AnalyticsAPI Analytics { get; } = new AnalyticsAPI();
	public StatsAPI Stats { get; } = new StatsAPI();
	public ServicesAPI Services { get; } = new ServicesAPI();
	public MtxAPI Mtx { get; } = new MtxAPI();
	public MobileAPI Mobile { get; }

	KongregateAPI()
	{
		Mobile = new MobileAPI(this);
	}

	public void SetEventListener(string objectName, string method)
	{
		listenerObject = objectName;
		listenerMethod = method;
		SendEvent("KONG_API_EVENT_READY");
	}

	void SendEvent(string eventName)
	{
		if (listenerObject != null) PageReply.Send(listenerObject, listenerMethod, eventName);
	}

	/// <summary>
	/// Empty here: pause, resume and incoming messages change nothing.
	/// </summary>
	public void OnPause() {}
	public void OnResume() {}
	public void MessageReceived(string eventName) {}

	static void Record(string line)
	{
		Recorded.Add(line);
		UnityEngine.Debug.Log("KongregateAPI: " + line);
	}

	public class AnalyticsAPI
	{
		Func<Dictionary<string, object>> commonProps;

		public void AddEvent(string name, Dictionary<string, object> fields)
		{
			var all = new Dictionary<string, object>(fields);
			if (commonProps != null)
				foreach (var p in commonProps()) all[p.Key] = p.Value;
			Record("event " + name + " " + System.Text.Json.JsonSerializer.Serialize(all));
		}

		public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields)
		{
			// Quantity shows in the record, but fields are dropped and no purchase flow starts.
			Record("purchase " + productId + " x" + quantity);
		}

		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
		{
			commonProps = callback;
		}

		public string GetAutoPropertiesJSON()
		{
			// Always an empty object here, unlike the SDK, which reports its automatic analytics
			// properties.
			return "{}";
		}
	}

	public class StatsAPI
	{
		public void Submit(string name, long value)
		{
			Record("stat " + name + " " + value);
		}
	}

	public class ServicesAPI
	{
		public long GetUserId() { return KongregatePage.UserId; }
		public string GetGameAuthToken() { return KongregatePage.AuthToken; }
		public bool IsGuest() { return KongregatePage.UserId == 0; }
	}

	public class MtxAPI
	{
		/// <summary>Nothing is paid here, so no receipt is ever valid.</summary>
		public string ReceiptVerificationStatus(string transactionId) { return "INVALID"; }
	}

	public class MobileAPI
	{
		readonly KongregateAPI owner;
		internal MobileAPI(KongregateAPI owner) { this.owner = owner; }

		/// <summary>
		/// Button calls do nothing in this stub.
		/// </summary>
		public void ButtonSetNativeRendering(bool native) {}
		public void ButtonHide() {}

		/// <summary>The window opens and closes at once: the user stays as signed in.</summary>
		public void OpenKongregateWindow()
		{
			owner.SendEvent("KONG_API_EVENT_OPENING_KONGREGATE");
			owner.SendEvent("KONG_API_EVENT_CLOSED_KONGREGATE");
		}
	}
}
