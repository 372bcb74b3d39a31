using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The services as the game joins them: the portal's page and SDK stand-ins, billing, social, ads, downloads, codes.</summary>
public class ServicesTests
{
	static void Start()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_URL_MAP", null);
		KongregatePage.Install();
		RunnerSaveGame.ClearWithoutSave();
		var ticker = new GameObject("GlobalTicker");
		ticker.AddComponent<GlobalTicker>();
		ticker.AddComponent<Ticker>();
	}

	[Fact]
	public void PortalGuestLoadLoadsTheLocalSave()
	{
		Start();
		RunnerSaveGame.AddCoinsGame(250);
		SaveGameBehaviour.SaveLocal();
		RunnerSaveGame.ClearWithoutSave();

		var web = new GameObject("Persistent").AddComponent<KongregateWebAPI>();
		Engine.Step();
		Assert.False(web.Loaded);
		Assert.Equal(0, RunnerSaveGame.TotalCoins);
		Engine.Step(10);

		Assert.True(web.Loaded);
		Assert.True(web.Guest);
		Assert.Equal(250, RunnerSaveGame.TotalCoins);
		Assert.Contains("GameLoaded 1", KongregatePage.Stats);
	}

	/// <summary>A loopback server answering every request with the given status and body, until disposed.</summary>
	sealed class CodeServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;

		public CodeServer(Func<string, (int status, string body)> answer)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						var context = listener.GetContext();
						var (status, body) = answer(context.Request.Url.AbsolutePath);
						context.Response.StatusCode = status;
						byte[] bytes = Encoding.UTF8.GetBytes(body);
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Close(); }
	}

	[Fact]
	public void PromotionCodeFromTheServerGrantsItsRewardAndARefusedOneGrantsNothing()
	{
		Start();
		using var server = new CodeServer(path => path.EndsWith("/GOOD") ? (200, "{\"coins\":100,\"revives\":3}") : (403, "{\"coins\":500}"));
		Environment.SetEnvironmentVariable("GAME_URL_MAP", "https://codes.game-server.example/=" + server.Url);
		var codes = new GameObject("Codes").AddComponent<CodeBehavior>();
		int revives = RunnerSaveGame.Revives;

		codes.GetCode("BAD");
		Engine.Step(5);
		Assert.Equal(0, RunnerSaveGame.TotalCoins);

		codes.GetCode("GOOD");
		Engine.Step(5);
		Assert.Equal(100, RunnerSaveGame.TotalCoins);
		Assert.Equal(revives + 3, RunnerSaveGame.Revives);
		Environment.SetEnvironmentVariable("GAME_URL_MAP", null);
	}
}
