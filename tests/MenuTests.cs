using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// A new game process on folder (null: a new one), its save seeded by seed, booted to the splash.
	static string Boot(Action seed = null, string folder = null)
	{
		World.Reset(folder);
		KongregatePage.Install();
		Scenes.RegisterAll();
		UnityEngine.Object.DestroyImmediate(Characters.Instance);
		UnityEngine.Object.DestroyImmediate(StatueMeshes.Instance);
		Player.Out = TextWriter.Null;
		Player.Clear();
		if (seed != null) seed();
		RunnerSaveGame.ClearWithoutSave();
		InterScene.NextLevel = null;
		Scenes.Start();
		// Gui2 remembers across processes that it asked for GuiScene once: each test loads it itself.
		Application.LoadLevelAdditive("GuiScene");
		Player.Step(20);
		return Engine.DataFolder;
	}

	static void Complete(int index, bool piece = false)
	{
		var level = RunnerSaveGame.GetLevel(index);
		level.Playable = level.Completed = level.CompletedChecked = level.PlayableCheck = true;
		level.PieceGrabbed = level.PieceChecked = piece;
		RunnerSaveGame.SaveLevel(level);
		var next = RunnerSaveGame.GetLevel(index + 1);
		next.Playable = true;
		RunnerSaveGame.SaveLevel(next);
	}

	static void ToMenu(Action seed = null)
	{
		Boot(() => { Complete(0, true); seed?.Invoke(); });
		Player.Press("ContinueButton");
		Player.Step(60);
	}

	[Fact]
	public void BootShowsTheSplashAndContinueLoadsTheFirstLevelForANewSave()
	{
		Boot();
		Assert.True(Gui2.Instance.SplashScreenView.Visible);
		Player.Press("ContinueButton");
		Player.Step(30);
		Assert.Equal("RunnerLevel", InterScene.NextLevel);
		Assert.False(Gui2.Instance.SplashScreenView.Visible);
	}

	[Fact]
	public void ContinueLoadsTheLevelMenuWhenLevelOneIsComplete()
	{
		ToMenu();
		Assert.Equal("RunnerLevelsMenu", Application.loadedLevelName);
		Assert.True(RunnerMenu.HasInstance());
		Assert.True(Gui2.Instance.SettingsView.Visible);
		Assert.True(RunnerMenu.Instance.LevelButtons.Buttons[0].Completed.activeSelf);
		Assert.True(RunnerMenu.Instance.LevelButtons.Buttons[2].Locked.activeSelf);
	}

	[Fact]
	public void TheMenuChecksAGrabbedPieceAndSavesIt()
	{
		ToMenu(() => { Complete(1); var level = RunnerSaveGame.GetLevel(1); level.PieceGrabbed = true; RunnerSaveGame.SaveLevel(level); });
		Assert.True(Gui2.Instance.OpenChestView.Visible);
		RunnerSaveGame.ClearWithoutSave();
		SaveGameBehaviour.LoadLocal();
		Assert.True(RunnerSaveGame.GetLevel(1).PieceChecked);
	}

	[Fact]
	public void APieceGrabbedOnTheWayToTheEndCannonIsSavedAndTheMenuOpensItsChestAndShowsItsPart()
	{
		ToMenu();
		Runner.NextSeed = 3;
		Player.Press("Level1");
		Player.Press("PlayButton");
		Player.Step(150);
		for (int i = 0; i < 40 && !Gui2.Instance.WinView.Visible; i++)
		{
			for (int j = 0; j < 200 && BulletBoy.Instance.State != CannoneerState.Controlled; j++) Player.Step(1);
			Player.Step(8);
			InputDevice.PressKey(KeyCode.Space);
			Player.Step(20);
		}
		Assert.True(RunnerSaveGame.GetLevel(1).PieceGrabbed);

		Player.Press("NextLevelButton");
		Player.Step(300);
		Assert.True(Gui2.Instance.OpenChestView.Visible);
		Player.Press("NextButton");
		Player.Step(60);
		var statue = Array.Find(UnityEngine.Object.FindObjectsOfType<RunnerStatue>(), x => x.name == "Statue1");
		Assert.True(Array.Find(statue.GetComponentsInChildren<Renderer>(), r => r.name == "Part2").enabled);
	}

	[Fact]
	public void ALockedLevelIgnoresATapAndAPlayableOneOpensItsDetails()
	{
		ToMenu();
		Player.Press("Level2");
		Player.Step(10);
		Assert.False(Gui2.Instance.LevelView.Visible);
		Player.Press("Level1");
		Player.Step(10);
		Assert.True(Gui2.Instance.LevelView.Visible);
		Assert.Equal(2, RunnerSaveGame.SelectedLevelNumber);
	}

	[Fact]
	public void SelectingACharacterSavesIt()
	{
		ToMenu(() => RunnerSaveGame.SetCharacterOwned("Pinguino", true));
		Gui2.Instance.CharacterSelectView.ShowAnimated();
		Player.Press("NextButton");
		Player.Press("NextButton");
		Player.Press("SelectButton");
		Assert.Equal("Pinguino", RunnerSaveGame.CurrentCharacter);
	}

	[Fact]
	public void TurningMusicOffIsSavedAndReadBack()
	{
		ToMenu();
		Player.Press("Settings");
		Player.Press("Music");
		Assert.False(RunnerSaveGame.EnableMusic);

		Boot(null, Engine.DataFolder);
		Assert.False(RunnerSaveGame.EnableMusic);
		Assert.False(Gui2.Instance.SettingsView.Music.Active);
	}

	[Fact]
	public void TheMenuMusicPlaysItsIntroOnceThenItsLoopClipsInTurn()
	{
		ToMenu();
		var heard = new System.Collections.Generic.List<string>();
		for (int frame = 0; frame < 30 * 60; frame += 10)
		{
			Player.Step(10);
			// The clip heard now: of the sources that have started, the one started last.
			AudioSource last = null;
			foreach (AudioSource s in MusicPlayer.Instance.GetComponents<AudioSource>())
				if (s.isPlaying && s.time > 0 && (last == null || s.time < last.time)) last = s;
			if (last != null && (heard.Count == 0 || heard[heard.Count - 1] != last.clip.name)) heard.Add(last.clip.name);
		}
		Assert.Equal(new[] { "Menu Intro", "Menu Loop 1", "Menu Loop 2", "Menu Loop 1" }, heard);
	}
}
