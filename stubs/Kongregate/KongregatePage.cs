// Stand-in for the portal's web page that Application.ExternalEval reaches: the signed-in user (or a guest), stats recorded, billing unpaid.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class KongregatePage
{
	/// <summary>Only a test's own call sets this: purchases then succeed and land in the user's item list.</summary>
	public static bool PurchasesPaid;

	/// <summary>The user signed in on the portal (the host's --portal-user); 0: a guest.</summary>
	public static long UserId;

	/// <summary>The game's auth token for the signed-in user; empty for a guest.</summary>
	public static string AuthToken { get { return UserId == 0 ? string.Empty : "token-" + UserId; } }

	/// <summary>Stats submitted through the page: "name value".</summary>
	public static readonly List<string> Stats = new List<string>();

	static readonly List<string> items = new List<string>();
	static readonly Regex sendMessage = new Regex(@"SendMessage\('(\w+)', '(\w+)'");

	public static void Install()
	{
		Engine.ExternalEval = Eval;
		Engine.OnReset -= Clear;
		Engine.OnReset += Clear;
	}

	static void Clear()
	{
		PurchasesPaid = false;
		UserId = 0;
		Stats.Clear();
		items.Clear();
	}

	static void Eval(string script)
	{
		var replies = sendMessage.Matches(script);
		Match stat = Regex.Match(script, @"stats\.submit\('((?:[^'\\]|\\.)*)',(-?\d+)\)");
		if (stat.Success)
		{
			Stats.Add(Regex.Unescape(stat.Groups[1].Value) + " " + stat.Groups[2].Value);
			Debug.Log("Portal page: stat " + Stats[Stats.Count - 1]);
		}
		else if (script.Contains("kongregateAPI.loadAPI"))
			Reply(replies[0], string.Empty);
		else if (script.Contains("services.getUserId()"))
			Reply(replies[0], UserId.ToString());
		else if (script.Contains("services.getGameAuthToken()"))
			Reply(replies[0], AuthToken);
		else if (script.Contains("mtx.purchaseItems"))
		{
			string id = Regex.Unescape(Regex.Match(script, @"purchaseItems\(\['((?:[^'\\]|\\.)*)'\]").Groups[1].Value);
			Debug.Log("Portal page: purchase of " + id + (PurchasesPaid ? " paid" : " not paid"));
			if (PurchasesPaid) items.Add(id);
			Reply(replies[PurchasesPaid ? 0 : 1], id);
		}
		else if (script.Contains("mtx.requestUserItemList"))
		{
			var data = new List<string>();
			for (int i = 0; i < items.Count; i++)
				data.Add("{\"identifier\":\"" + items[i] + "\",\"id\":" + (i + 1) + "}");
			// Each bought item is listed once, as if the server consumed it then.
			items.Clear();
			Reply(replies[0], "{\"success\":true,\"data\":[" + string.Join(",", data) + "]}");
		}
		else
			Debug.Log("Portal page: ignored script " + script);
	}

	static void Reply(Match call, string value)
	{
		PageReply.Send(call.Groups[1].Value, call.Groups[2].Value, value);
	}
}
