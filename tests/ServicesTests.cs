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
	/// <summary>The web build (in the portal's page) booted through the host; the page has answered and the store has settled.</summary>
	static void Boot()
	{
		// GAME_URL_MAP is a process environment variable, so a value left by a previous test would
		// carry over; it is cleared at every boot.
		World.Boot(() => { Engine.Platform = RuntimePlatform.WindowsWebPlayer; Environment.SetEnvironmentVariable("GAME_URL_MAP", null); });
	}

	static void Buy(string id)
	{
		// The purchase coroutine is handed to the global ticker, and 30 frames give it time to
		// finish before the caller checks.
		GlobalTicker.Ticker.Run(StoreManager.Instance.BuyMarketItem(id));
		Engine.Step(30);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingAndClosesTheStoreProcess()
	{
		Boot();
		Assert.True(KongregateWebAPI.Instance.Loaded);
		int coins = RunnerSaveGame.TotalCoins;

		Buy(StoreManager.Coins5000Pack);

		Assert.Equal(coins, RunnerSaveGame.TotalCoins);
		Assert.False(Gui2.Instance.StoreProcessView.Visible);
		Gui2.Instance.CoinStoreView.ShowAnimated();
		Engine.Step(5);
		Assert.True(Gui2.Instance.CoinStoreView.Unavailable.activeSelf);
		// KongregateAPI.Recorded lists the calls made, so the attempt is seen even though nothing
		// was granted.
		Assert.Contains("purchase " + StoreManager.Coins5000Pack + " x1", KongregateAPI.Recorded);
	}

	[Fact]
	public void PaidPurchaseGrantsThePackOnce()
	{
		Boot();
		string server = Path.Combine(Engine.DataFolder, "portal");
		Directory.CreateDirectory(server);
		File.WriteAllText(Path.Combine(server, "use_item.json"), "{\"success\":true}");
		// The portal API address is mapped to the folder holding use_item.json, whose success
		// answer is what the paid purchase gets back.
		Environment.SetEnvironmentVariable("GAME_URL_MAP", "https://api.kongregate.com/api/=" + server);
		KongregatePage.PurchasesPaid = true;
		int coins = RunnerSaveGame.TotalCoins;

		Buy(StoreManager.Coins5000Pack);
		Assert.Equal(coins + 5000, RunnerSaveGame.TotalCoins);
		Assert.False(Gui2.Instance.StoreProcessView.Visible);

		// With payment off again a second buy adds nothing, so the total stays at the first grant:
		// coins + 5000.
		KongregatePage.PurchasesPaid = false;
		Buy(StoreManager.Coins5000Pack);
		Assert.Equal(coins + 5000, RunnerSaveGame.TotalCoins);
		Environment.SetEnvironmentVariable("GAME_URL_MAP", null);
	}

	[Fact]
	public void AWonLevelsScoreIsSavedHereAndListedOnTheLeaderboard()
	{
		Boot();
		Host.Player.Press("ContinueButton");
		Host.Player.Step(90);
		var runner = Runner.Instance;
		runner.ScoreCount.AddScoreCount("Coins", 1234);
		WinView win = Gui2.Instance.WinView;
		win.SetLevelComplete(3);
		win.ShowAnimated();
		Engine.Step(5);
		// Resetting the count to 99 before opening the leaderboard shows that it lists the 1234
		// saved when the win view appeared, not the current count.
		runner.ScoreCount.ResetScoreCount();
		runner.ScoreCount.AddScoreCount("Coins", 99);

		win.ShowLeaderBoard();
		Engine.Step(5);

		Assert.Equal("You 1234\n", win.Leaderboard.text);
	}

	[Fact]
	public void ACompletedStatueIsRecordedAsAnAchievementOnce()
	{
		Boot();
		RunnerLevels.Reload();
		foreach (RunnerLevel level in RunnerLevels.GetLevelsForStatue(0))
		{
			RunnerLevelSave save = RunnerSaveGame.GetLevel(level.Index);
			save.Completed = save.CompletedChecked = save.PieceGrabbed = save.PieceChecked = true;
			RunnerSaveGame.SaveLevel(save);
		}
		int unlocked = 0;
		// Counts the log line marking the unlock; the handler is removed afterwards because
		// logMessageReceived is static and would keep counting in later tests.
		Application.LogCallback count = (text, stack, type) => { if (text == "Achievement unlocked: Statue1") unlocked++; };
		Application.logMessageReceived += count;

		Application.LoadLevel("RunnerLevelsMenu");
		Engine.Step(30);
		// Restart runs the menu a second time over the same save; exactly one unlock across both
		// visits shows the achievement is recorded only once.
		RunnerMenu.Instance.Restart();
		Engine.Step(30);
		Application.logMessageReceived -= count;

		Assert.Equal(1, unlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement[Statue1]", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("Achievement[Statue2]", 0));
	}

	/// <summary>The web build selects a level whose scene is in a bundle, served from a folder or (unmapped) from nowhere.</summary>
	static string SelectLevelWithBundle(bool served)
	{
		Boot();
		Engine.AbsoluteURL = "https://game.example/Web.unity3d";
		string scene = RunnerLevels.GetLevel(5).Scenes[0].Name;
		if (served)
		{
			string folder = Path.Combine(Engine.DataFolder, "site");
			// The bundle is the file whose name begins with the scene name, case ignored;
			// Array.Find gives null if none does, and Path.Combine then throws.
			string file = Array.Find(AssetBundlesWebPlayer.Bundles, b => b.StartsWith(scene, StringComparison.OrdinalIgnoreCase));
			Directory.CreateDirectory(Path.Combine(folder, "Build", "AssetBundles"));
			File.WriteAllText(Path.Combine(folder, "Build", "AssetBundles", file), "bundle");
			Environment.SetEnvironmentVariable("GAME_URL_MAP", "https://game.example/=" + folder);
		}
		Application.LoadLevel("RunnerLevelsMenu");
		Engine.Step(30);

		RunnerMenu.Instance.SelectLevel(string.Empty, 5);
		Engine.Step(10);
		// The map is cleared here, after the selection and its 10 frames, so the callers' asserts
		// run with nothing mapped.
		Environment.SetEnvironmentVariable("GAME_URL_MAP", null);
		return scene;
	}

	[Fact]
	public void ALevelOpensAfterItsBundleDownloads()
	{
		string scene = SelectLevelWithBundle(true);

		Assert.NotNull(AssetBundlesDownloader.Instance.DownloadScene(scene).AssetBundle);
		Assert.True(Gui2.Instance.LevelView.Visible);
		Assert.False(Gui2.Instance.DownloadingErrorView.Visible);
	}

	[Fact]
	public void AnUnreachableBundleShowsTheDownloadError()
	{
		SelectLevelWithBundle(false);

		Assert.True(Gui2.Instance.DownloadingErrorView.Visible);
		Assert.False(Gui2.Instance.LevelView.Visible);
	}

	[Fact]
	public void PortalGuestLoadLoadsTheLocalSave()
	{
		// The setup adds 250 coins to the local save before boot, and a guest on the portal is
		// expected to load exactly that.
		World.Boot(() => { Engine.Platform = RuntimePlatform.WindowsWebPlayer; RunnerSaveGame.AddCoinsGame(250); });

		Assert.True(KongregateWebAPI.Instance.Loaded);
		Assert.True(KongregateWebAPI.Instance.Guest);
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
			// Binding a TcpListener to port 0 lets the system choose a free port, which is read
			// and then handed to the HttpListener once the probe is stopped.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			// A background thread does not keep the process alive; once Dispose closes the
			// listener, GetContext throws and the catch ends the loop.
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
		Boot();
		// Only paths ending in /GOOD get 200; every other code gets 403 with a body still offering
		// 500 coins, so the zero total after BAD shows the status, not the body, decides.
		using var server = new CodeServer(path => path.EndsWith("/GOOD") ? (200, "{\"coins\":100,\"revives\":3}") : (403, "{\"coins\":500}"));
		Environment.SetEnvironmentVariable("GAME_URL_MAP", "https://codes.game-server.example/=" + server.Url);
		var codes = UnityEngine.Object.FindObjectOfType<CodeBehavior>();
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
