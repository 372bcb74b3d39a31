using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A new world for each test: the engine stand-in and the game's static state left by the test before; the game
/// started through the host's builders; the saves the tests start from.
/// </summary>
public static class World
{
	public static void Reset(string folder = null)
	{
		RunnerSaveGame.EnableSave = true;
		Engine.Reset(folder);
		Host.ProjectSettings.Apply();
		GameTime.Resume();
		GameTime.SetFixedTime(0);
		GameTime.NormalSpeedAll();
		RunnerSaveGame.ClearWithoutSave();
		Runner.NextLoadLevel = Runner.NextSeed = -1;
		Runner.NextLoadResource = null;
		Cannon.SaveCheckpoint = true;
		InterScene.NextLevel = null;
	}

	/// <summary>
	/// A new game process on folder (null: a new one) as the host starts it, up to the splash. before runs ahead of
	/// the first scene: it may seed the save or set the device.
	/// </summary>
	public static void Boot(Action before = null, string folder = null)
	{
		Reset(folder);
		KongregatePage.Install();
		Host.Scenes.RegisterAll();
		Host.Player.Out = TextWriter.Null;
		Host.Player.Clear();
		before?.Invoke();
		RunnerSaveGame.ClearWithoutSave();
		Host.Scenes.Start();
		// Gui2 remembers across processes that it asked for GuiScene once: each boot loads it itself.
		Application.LoadLevelAdditive("GuiScene");
		Host.Player.Step(20);
	}

	/// <summary>Level index completed (its piece grabbed and checked when piece), the next one playable.</summary>
	public static void Complete(int index, bool piece = false)
	{
		var level = RunnerSaveGame.GetLevel(index);
		level.Playable = level.Completed = level.CompletedChecked = level.PlayableCheck = true;
		level.PieceGrabbed = level.PieceChecked = piece;
		RunnerSaveGame.SaveLevel(level);
		var next = RunnerSaveGame.GetLevel(index + 1);
		next.Playable = true;
		RunnerSaveGame.SaveLevel(next);
	}

	/// <summary>Level 1 complete with its piece (and what seed saves), Continue from the splash: the level map.</summary>
	public static void ToMenu(Action seed = null)
	{
		Boot(() => { Complete(0, true); seed?.Invoke(); });
		Host.Player.Press("ContinueButton");
		Host.Player.Step(60);
	}

	/// <summary>
	/// The map with coins on (levels 1 to 4 complete, the first power-up tutorial done) and coins to spend, then the
	/// power-up store opened from it as a player opens it: the store button, then the character screen's power-ups.
	/// </summary>
	public static void ToStore(int coins)
	{
		ToMenu(() => {
			for (int i = 1; i < GameVars.EnableCoinsLevel - 1; i++) Complete(i);
			RunnerSaveGame.FirstPowerupTutorialComplete = true;
			RunnerSaveGame.AddCoinsGame(coins);
		});
		Host.Player.Press("PowerUpStoreButtonView/Button");
		Host.Player.Press("PowerUpsButton");
		Host.Player.Step(30);
	}

	/// <summary>
	/// Plays the run as a player who taps on a beat that lands in the host's cannons: once seated, a tap 8 frames on,
	/// until done (or forty shots).
	/// </summary>
	public static void Play(Func<bool> done)
	{
		for (int i = 0; i < 40 && !done(); i++)
		{
			for (int j = 0; j < 200 && !done() && BulletBoy.Instance.State != CannoneerState.Controlled; j++) Host.Player.Step(1);
			if (done()) return;
			Host.Player.Step(8);
			InputDevice.PressKey(KeyCode.Space);
			Host.Player.Step(20);
		}
	}
}
