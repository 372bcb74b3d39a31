using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
	static string NewGame(string folder = null)
	{
		World.Reset(folder);
		new GameObject("SaveGame").AddComponent<SaveGameBehaviour>();
		return Engine.DataFolder;
	}

	static void PlayLevel(int index)
	{
		var level = RunnerSaveGame.GetLevel(index);
		level.Completed = true;
		RunnerSaveGame.SaveLevel(level);
		var next = RunnerSaveGame.GetLevel(index + 1);
		next.Playable = true;
		RunnerSaveGame.SaveLevel(next);
	}

	[Fact]
	public void ProgressComesBackInANewProcess()
	{
		string folder = NewGame();
		RunnerSaveGame.AddCoinsGame(120);
		RunnerSaveGame.SpendCoins(20);
		PlayLevel(0);
		RunnerSaveGame.SetPowerUpOwned(StoreManager.CoinDoubler, true);
		Engine.Step();

		NewGame(folder);
		Assert.Equal(100, RunnerSaveGame.TotalCoins);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.Equal(1, RunnerSaveGame.MaxPlayableLevel.LevelIndex);
		Assert.True(RunnerSaveGame.HasCoinDoubler);
	}

	[Fact]
	public void GuestProgressMergesIntoTheAccountSave()
	{
		NewGame();
		var account = new SaveGameStore();
		account.SetInt("CoinsIncomeGame", 100);
		account.SetInt("CoinsExpenses", 80);
		account.SetString("RunnerLevel[1]", "{\"LevelNumber\":1,\"Completed\":true,\"Playable\":true}");
		account.SetString("PowerUpEquip", "DrillHead");
		PlayerPrefs.SetString("Savegame[42]", account.Save());
		RunnerSaveGame.AddCoinsGame(300);
		RunnerSaveGame.SpendCoins(50);
		PlayLevel(0);
		RunnerSaveGame.PowerUpEquip = "Bouncy";

		// The portal page answers as the signed-in user 42.
		Engine.Platform = RuntimePlatform.WindowsWebPlayer;
		GameObject persistent = null;
		var page = Engine.ExternalEval;
		Engine.ExternalEval = script =>
		{
			if (script.Contains("loadAPI")) persistent.SendMessage("KongregateWebAPILoaded");
			else if (script.Contains("getUserId")) persistent.SendMessage("KongregateUserId", "42");
			else if (script.Contains("getGameAuthToken")) persistent.SendMessage("KongregateGameAuthToken", "token");
		};
		persistent = new GameObject("Persistent");
		persistent.AddComponent<KongregateWebAPI>();
		Engine.Step(3);
		Engine.ExternalEval = page;
		Assert.True(KongregateWebAPI.Instance.Loaded);
		RunnerSaveGame.Save();

		var merged = new SaveGameStore(PlayerPrefs.GetString("Savegame[42]"));
		Assert.Equal(300, merged.GetInt("CoinsIncomeGame", 0));
		Assert.Equal(80, RunnerSaveGame.CoinsExpenses);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.True(RunnerSaveGame.GetLevel(1).Completed);
		Assert.Equal("Bouncy", RunnerSaveGame.PowerUpEquip);
	}

	[Fact]
	public void UnreadableSaveGivesANewGame()
	{
		World.Reset();
		PlayerPrefs.SetString("Savegame[Guest]", "CoinsIncomeGame: [{\"");
		NewGame(Engine.DataFolder);
		Assert.Equal(0, RunnerSaveGame.TotalCoins);
		Assert.True(RunnerSaveGame.GetLevel(0).Playable);
		Assert.False(RunnerSaveGame.GetLevel(1).Playable);
	}

	[Fact]
	public void GameVarsTakeTheFileAndDefaultMissingKeys()
	{
		NewGame();
		GameVars.Reload();
		Assert.Equal(6, GameVars.EnableCityEndlessLevel);
		Assert.Equal(0.2f, GameVars.CoinsPerMeterOnWin);
		try
		{
			RunnerSaveGame.LevelVariation = "Hard";
			GameVars.Reload();
			Assert.Equal(5, GameVars.StartRevives);
			Assert.Equal(0.5f, GameVars.RotationTimePerDirection);
			Assert.Equal(10, GameVars.EnableBounceLevel);
			Assert.Equal(13, GameVars.EnableCityEndlessLevel);
			Assert.Equal(1.3f, GameVars.ComboCoinsExponent);
		}
		finally
		{
			RunnerSaveGame.ClearWithoutSave();
			GameVars.Reload();
		}
	}

	[Fact]
	public void StatueFilesAreReadInOrderUpToTheFirstMissing()
	{
		NewGame();
		RunnerSaveGame.LevelVariation = "Hard";
		try
		{
			RunnerLevels.Reload();
			Assert.Equal(3, RunnerLevels.Statues.Count);
			Assert.Equal(100, RunnerLevels.GetLevel(10).Distance);
		}
		finally
		{
			RunnerSaveGame.ClearWithoutSave();
			RunnerLevels.Reload();
		}
		Assert.Equal(2, RunnerLevels.Statues.Count);
		Assert.Equal(10, RunnerLevels.LevelCount);
		Assert.Null(RunnerLevels.GetLevel(10));
		var level = RunnerLevels.Load(5);
		Assert.Equal(1, level.Statue);
		Assert.Equal(0, level.Part);
		Assert.Equal("RunnerIndustrial", level.Scenes[0].Name);
		Assert.Equal("1", level.BackgroundOption);
		var subscenes = RunnerLevels.Load(4).Scenes[0].Subscenes;
		Assert.Equal(new[] { "Easy" }, subscenes[0].IncludeTags);
		Assert.Equal(new[] { "Easy", "End" }, subscenes[1].ExcludeTags);
		Assert.Equal(100, subscenes[0].MinDistance);
	}

	[Fact]
	public void AnEndlessMapIsOneLevel()
	{
		NewGame();
		var level = RunnerLevels.LoadFromResource("endlessMines.yaml");
		Assert.Equal(-1, level.Index);
		Assert.Equal("endlessMines.yaml", level.LoadResource);
		Assert.True(level.Scenes[0].EndlessMode);
		Assert.Equal("RunnerMines", level.Scenes[0].Name);
		Assert.Single(RunnerLevels.GetLevelsForResource("endlessMines.yaml"));
		Assert.Equal(5, RunnerLevels.LoadFromResource(GameVars.CurrentEvent, 5).Index);

		var missing = RunnerLevels.LoadFromResource("endlessNowhere.yaml");
		Assert.Empty(missing.Scenes);
		Assert.Equal(0, missing.Distance);
	}
}
