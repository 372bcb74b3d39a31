/*
 * Plays the game's menus through the host in xUnit tests. Each test starts from World.Boot,
 * World.ToMenu or World.ToStore, sometimes with a setup action. It then presses named buttons with
 * Player.Press, advances frames with Player.Step and checks the views, the loaded scene and
 * RunnerSaveGame.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootShowsTheSplashAndContinueLoadsTheFirstLevelForANewSave()
	{
		World.Boot();
		Assert.True(Gui2.Instance.SplashScreenView.Visible);
		Player.Press("ContinueButton");
		Player.Step(30);
		Assert.Equal("RunnerLevel", InterScene.NextLevel);
		Assert.False(Gui2.Instance.SplashScreenView.Visible);
	}

	[Fact]
	public void ContinueLoadsTheLevelMenuWhenLevelOneIsComplete()
	{
		// The checks below expect ToMenu to leave a save in which the first level button shows as
		// completed and the third as locked.
		World.ToMenu();
		Assert.Equal("RunnerLevelsMenu", Application.loadedLevelName);
		Assert.True(RunnerMenu.HasInstance());
		Assert.True(Gui2.Instance.SettingsView.Visible);
		Assert.True(RunnerMenu.Instance.LevelButtons.Buttons[0].Completed.activeSelf);
		Assert.True(RunnerMenu.Instance.LevelButtons.Buttons[2].Locked.activeSelf);
	}

	[Fact]
	public void TheMenuChecksAGrabbedPieceAndSavesIt()
	{
		World.ToMenu(() => { World.Complete(1); var level = RunnerSaveGame.GetLevel(1); level.PieceGrabbed = true; RunnerSaveGame.SaveLevel(level); });
		Assert.True(Gui2.Instance.OpenChestView.Visible);
		// Dropping the in-memory save without writing it, then reloading the local one, makes the
		// assert read what the menu stored rather than what is still in memory.
		RunnerSaveGame.ClearWithoutSave();
		SaveGameBehaviour.LoadLocal();
		Assert.True(RunnerSaveGame.GetLevel(1).PieceChecked);
	}

	[Fact]
	public void APieceGrabbedOnTheWayToTheEndCannonIsSavedAndTheMenuOpensItsChestAndShowsItsPart()
	{
		World.ToMenu();
		Runner.NextSeed = 3;
		Player.Press("Level1");
		Player.Press("PlayButton");
		Player.Step(150);
		World.Play(() => Gui2.Instance.WinView.Visible);
		Assert.True(RunnerSaveGame.GetLevel(1).PieceGrabbed);

		Player.Press("NextLevelButton");
		Player.Step(300);
		Assert.True(Gui2.Instance.OpenChestView.Visible);
		Player.Press("NextButton");
		Player.Step(60);
		// Array.Find gives null when no statue is named Statue1, and the next line would then fail
		// with a NullReferenceException rather than an assert.
		var statue = Array.Find(UnityEngine.Object.FindObjectsOfType<RunnerStatue>(), x => x.name == "Statue1");
		Assert.True(Array.Find(statue.GetComponentsInChildren<Renderer>(), r => r.name == "Part2").enabled);
	}

	[Fact]
	public void ALockedLevelIgnoresATapAndAPlayableOneOpensItsDetails()
	{
		World.ToMenu();
		Player.Press("Level2");
		Player.Step(10);
		Assert.False(Gui2.Instance.LevelView.Visible);
		Player.Press("Level1");
		Player.Step(10);
		Assert.True(Gui2.Instance.LevelView.Visible);
		// Pressing the button named Level1 is expected to leave SelectedLevelNumber at 2, so
		// button names and this number do not match one to one.
		Assert.Equal(2, RunnerSaveGame.SelectedLevelNumber);
	}

	[Fact]
	public void SelectingACharacterSavesIt()
	{
		World.ToMenu(() => RunnerSaveGame.SetCharacterOwned("Pinguino", true));
		Gui2.Instance.CharacterSelectView.ShowAnimated();
		Player.Press("NextButton");
		// The carousel's next slot shows the character after the one now in the middle.
		Transform next = Gui2.Instance.CharacterSelectView.NextCharacter.transform.GetChild(0);
		// The second argument is the failure message, so a failing run shows the child's actual
		// name.
		Assert.True(next.gameObject.activeInHierarchy && next.name.StartsWith("Pinguino"), next.name);
		// A second Next brings Pinguino to the middle, so Select saves it.
		Player.Press("NextButton");
		Player.Press("SelectButton");
		Assert.Equal("Pinguino", RunnerSaveGame.CurrentCharacter);
	}

	[Fact]
	public void BuyingBallisticsInTheStoreOwnsAndEquipsItForItsCoins()
	{
		// Starting with the price plus 10 coins leaves exactly 10 after one purchase, which the
		// last assert checks.
		World.ToStore(GameVars.BallisticsPrice + 10);
		// The store's second item.
		Player.Press("ItemBase(Clone)/BuyButton");
		Player.Step(5);
		Assert.True(RunnerSaveGame.PowerUpOwned("Ballistics"));
		Assert.Equal("Ballistics", RunnerSaveGame.PowerUpEquip);
		Assert.Equal(10, RunnerSaveGame.TotalCoins);
	}

	[Fact]
	public void TurningMusicOffIsSavedAndReadBack()
	{
		World.ToMenu();
		Player.Press("Settings");
		Player.Press("Music");
		Assert.False(RunnerSaveGame.EnableMusic);

		// Booting again on the same DataFolder means the off setting must come back from storage,
		// both in the save and in the settings toggle.
		World.Boot(null, Engine.DataFolder);
		Assert.False(RunnerSaveGame.EnableMusic);
		Assert.False(Gui2.Instance.SettingsView.Music.Active);
	}

	[Fact]
	public void TheMenuMusicPlaysItsIntroOnceThenItsLoopClipsInTurn()
	{
		World.ToMenu();
		var heard = new System.Collections.Generic.List<string>();
		for (int frame = 0; frame < 30 * 60; frame += 10)
		{
			Player.Step(10);
			// The clip heard now: of the sources that have started, the one started last.
			AudioSource last = null;
			foreach (AudioSource s in MusicPlayer.Instance.GetComponents<AudioSource>())
				if (s.isPlaying && s.time > 0 && (last == null || s.time < last.time)) last = s;
			// A clip is added only when it differs from the last one added, so the expected list
			// names each stretch of play once and Menu Loop 1 appears twice.
			if (last != null && (heard.Count == 0 || heard[heard.Count - 1] != last.clip.name)) heard.Add(last.clip.name);
		}
		Assert.Equal(new[] { "Menu Intro", "Menu Loop 1", "Menu Loop 2", "Menu Loop 1" }, heard);
	}
}
