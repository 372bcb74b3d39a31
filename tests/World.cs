using UnityEngine;

/// <summary>
/// A new world for each test: the engine stand-in and the game's static state left by the test before.
/// </summary>
public static class World
{
	public static void Reset(string folder = null)
	{
		RunnerSaveGame.EnableSave = true;
		Engine.Reset(folder);
		Host.ProjectSettings.Apply();
		GameTime.Resume();
		GameTime.NormalSpeedAll();
		RunnerSaveGame.ClearWithoutSave();
	}
}
