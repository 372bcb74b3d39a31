/*
 * Sends gameplay, purchase, revive and error events as JSON over HTTP POST. The static constructor
 * starts a session GUID, stores the first-run install date in PlayerPrefs and hooks Unity's log so
 * that errors and exceptions become events. Every Log helper builds an AnalyticsEvent and passes
 * it to LogEvent(AnalyticsEvent). That method stamps the session, time, device and coin totals,
 * then hands the request to the global ticker, whose Send coroutine polls it until it finishes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Pomelo
{
	public static class Analytics
	{
		public const string Url = "http://analytics.example/";

		/// <summary>
		/// Shared by every event until NewGameSession replaces it.
		/// </summary>
		static string gameSession;

		static Analytics()
		{
			NewGameSession();

			// Set install date
			if (!PlayerPrefs.HasKey("installDate"))
			{
				// Written with the "u" pattern and invariant culture so that TryParseExact in
				// LogEvent reads it back regardless of the device locale.
				PlayerPrefs.SetString("installDate", DateTime.Now.ToString("u", CultureInfo.InvariantCulture));
				PlayerPrefs.Save();
			}
			Application.logMessageReceived += ApplicationLog;
		}
		
		public static void NewGameSession()
		{
			gameSession = Guid.NewGuid().ToString();
		}
		
		
		public static void LogPowerUpSelect(string powerup, int coins)
		{
			LogEvent(new AnalyticsEvent() { Type = "PowerUp:Select:" + powerup });
		}
		
		public static  void LogPowerUpBuy(string powerup, int coins)
		{
			LogEvent(new AnalyticsEvent() { Type = "PowerUp:Buy:" + powerup });
		}
		
		public static void LogMarketPurchaseStarted(string item)
		{
			LogEvent(new AnalyticsEvent() { Type = "Purchase:Start:" + item });
		}
		

		public static void LogMarketPurchaseCancelled(string item)
		{
			LogEvent(new AnalyticsEvent() {Type = "Purchase:Cancel:" + item});
		}

		public static void LogMarketError(string error)
		{
			LogEvent(new AnalyticsEvent() {Type = "Purchase:Error:" + error});
		}

		public static void LogReviveShow(int revives)
		{
			LogEvent(new AnalyticsEvent()
			{
				Type = "Revive:Show",
				Value = revives
			});
		}

		public static void LogReviveAccept(int revives)
		{
			LogEvent(new AnalyticsEvent()
			{
				Type = "Revive:Accept",
				Value = revives
			});
		}

		public static void LogMarketPriceString(string data)
		{
			LogEvent(new AnalyticsEvent()
			{
				Type = "MarketPriceString",
				Data = data
			});
		}
		
		public static void LogReviveDismiss(int revives)
		{
			LogEvent(new AnalyticsEvent()
				{
					Type = "Revive:Dismiss",
					Value = revives
				});
		}

		public static void LogMarketPurchaseComplete(string item, string currency, int amount, string payload)
		{
			LogEvent(new AnalyticsEvent() {Type = "Purchase:Complete:" + item, Value = amount, Data = payload});
		}
		
		public static void LogMarketPurchaseVerification(string item, string result)
		{
			LogEvent(new AnalyticsEvent() {Type = "Purchase:Verification:" + item, Data = result});
		}
		
		private static void ApplicationLog(string logString, string stackTrace, LogType type)
		{
			// Only errors and exceptions become events; warnings and plain logs are ignored.
			if(type == LogType.Error || type == LogType.Exception)
			{
				LogEvent(new AnalyticsEvent()
				{
					Type = "Error",
					Data = logString + "\n" + stackTrace
				});
			}
		}

		/// <summary>
		/// Shortcut for events that need only a type and a number.
		/// </summary>
		public static void LogEvent(string type, long value = 0)
		{
			LogEvent(new AnalyticsEvent()
			{
				Type = type,
				Value = value
			});
		}
		
		/// <summary>
		/// Fills the common fields and posts the event's JSON to Url. A failed send is logged as a plain
		/// line, not an error, which would come back through ApplicationLog as another event.
		/// </summary>
		public static void LogEvent(AnalyticsEvent ev)
		{
			var now = DateTime.Now;
			DateTime installDate;
			ev.GameSession = gameSession;
			ev.Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			// The cast truncates, so at 14:37:50 local time this value is 877.
			ev.LocalMinutesSinceDayStart = (long)now.TimeOfDay.TotalMinutes;
			ev.Build = Build.VersionString;
			ev.Os = SystemInfo.operatingSystem;
			ev.DeviceModel = SystemInfo.deviceModel;
			ev.DeviceId = SystemInfo.deviceUniqueIdentifier;
			ev.DeviceName = SystemInfo.deviceName;
			// If the stored date is missing or does not parse, DaysSinceInstall keeps the caller's
			// value, which defaults to 0. Partial days truncate, so 2.9 days gives 2.
			if (DateTime.TryParseExact(PlayerPrefs.GetString("installDate"), "u", CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate))
				ev.DaysSinceInstall = (long)(now - installDate).TotalDays;
			ev.CoinsIncomeGame = RunnerSaveGame.CoinsIncomeGame;
			ev.CoinsIncomeStore = RunnerSaveGame.CoinsIncomeStore;
			ev.CoinsExpenses = RunnerSaveGame.CoinsExpenses;

			var json = new StringBuilder();
			ev.ToJson(json);
			var www = new WWW(Url, Encoding.UTF8.GetBytes(json.ToString()));
			// Without a GlobalTicker the request is still created, but no coroutine waits on it or
			// reports its error.
			if (GlobalTicker.HasInstance())
				GlobalTicker.Ticker.Run(Send(www, ev.Type));
		}

		static IEnumerator Send(WWW www, string type)
		{
			// Polls once per ticker update until the request completes.
			while (!www.isDone)
				yield return TickerWait.ForUpdate();
			if (!string.IsNullOrEmpty(www.error))
				Debug.Log("Analytics event " + type + " not sent: " + www.error);
		}
	}
}
