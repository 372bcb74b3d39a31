/*
 * Checks saved progress and the game's data files in xUnit tests. Some tests boot twice on one
 * DataFolder to see that what was saved comes back. Others reload GameVars and RunnerLevels under
 * the Hard variation, then restore the default in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void ProgressComesBackInANewProcess()
	{
		World.Boot();
		RunnerSaveGame.AddCoinsGame(120);
		RunnerSaveGame.SpendCoins(20);
		World.Complete(0);
		RunnerSaveGame.SetPowerUpOwned(StoreManager.CoinDoubler, true);
		// This one frame is all that runs between the changes and the reboot, so the checks after
		// it rely on the progress being stored by then.
		Engine.Step();

		// Worked numbers: 120 earned less 20 spent leaves 100, and completing level 0 makes level
		// index 1 the highest playable.
		World.Boot(null, Engine.DataFolder);
		Assert.Equal(100, RunnerSaveGame.TotalCoins);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.Equal(1, RunnerSaveGame.MaxPlayableLevel.LevelIndex);
		Assert.True(RunnerSaveGame.HasCoinDoubler);
	}

	/// <summary>The web build launched through the host on folder, the portal's page signed in as user 42.</summary>
	static void LaunchSignedIn(string folder)
	{
		// Reusing folder keeps the earlier guest save on disk, so the account can take it in.
		World.Boot(() => { Engine.Platform = RuntimePlatform.WindowsWebPlayer; KongregatePage.UserId = 42; }, folder);
	}

	[Fact]
	public void GuestProgressMergesIntoTheAccountSave()
	{
		World.Boot();
		string folder = Engine.DataFolder;
		RunnerSaveGame.AddCoinsGame(300);
		World.Complete(0);

		// The first launch signed in: the guest save is carried into the account, then saved under its key.
		LaunchSignedIn(folder);
		Assert.Equal("42", KongregateWebAPI.Instance.UserId);
		Assert.Equal(300, RunnerSaveGame.TotalCoins);
		RunnerSaveGame.SpendCoins(50);
		// The account save lives under Savegame[42] and the guest one under Savegame[Guest];
		// reading it back with SaveGameStore shows the 50 spent was written there.
		Assert.Equal(50, new SaveGameStore(PlayerPrefs.GetString("Savegame[42]")).GetInt("CoinsExpenses", 0));

		// The next launch reads the account's save, not the guest's.
		LaunchSignedIn(folder);
		// 300 carried over less 50 spent gives 250.
		Assert.Equal(250, RunnerSaveGame.TotalCoins);
		Assert.True(RunnerSaveGame.GetLevel(0).Completed);
		Assert.True(RunnerSaveGame.GetLevel(1).Playable);
	}

	[Fact]
	public void UnreadableSaveGivesANewGame()
	{
		// A cut-off save string is expected to give a fresh game, not a failed boot.
		World.Boot(() => PlayerPrefs.SetString("Savegame[Guest]", "CoinsIncomeGame: [{\""));
		Assert.Equal(0, RunnerSaveGame.TotalCoins);
		Assert.True(RunnerSaveGame.GetLevel(0).Playable);
		Assert.False(RunnerSaveGame.GetLevel(1).Playable);
	}

	[Fact]
	public void GameVarsTakeTheFileAndDefaultMissingKeys()
	{
		World.Reset();
		GameVars.Reload();
		Assert.Equal(6, GameVars.EnableCityEndlessLevel);
		Assert.Equal(0.2f, GameVars.CoinsPerMeterOnWin);
		// The finally block restores the default variation and values even when an assert fails,
		// so other tests see them.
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
		World.Reset();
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
		// Back on the default files there are 2 statues and 10 levels, so GetLevel(10) is null,
		// while Hard has a level 10.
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
		World.Reset();
		var level = RunnerLevels.LoadFromResource("endlessMines.yaml");
		Assert.Equal(-1, level.Index);
		Assert.Equal("endlessMines.yaml", level.LoadResource);
		Assert.True(level.Scenes[0].EndlessMode);
		Assert.Equal("RunnerMines", level.Scenes[0].Name);
		Assert.Single(RunnerLevels.GetLevelsForResource("endlessMines.yaml"));
		// Passing an index sets it on the loaded level; without one, the level's Index is -1.
		Assert.Equal(5, RunnerLevels.LoadFromResource(GameVars.CurrentEvent, 5).Index);

		// A missing resource is expected to give an empty level rather than null or an exception.
		var missing = RunnerLevels.LoadFromResource("endlessNowhere.yaml");
		Assert.Empty(missing.Scenes);
		Assert.Equal(0, missing.Distance);
	}
}
