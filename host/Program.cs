// The start: does the engine player's part. Settings, scene and asset builders, the first scene, then frames driven by the player's input lines.
using System;
using UnityEngine;

namespace Host
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 2 && args[0] == "--tool") return Tools.Run(args[1]);
			string platform = null, language = null, replay = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") Environment.SetEnvironmentVariable("GAME_DATA_DIR", args[i + 1]);
				else if (args[i] == "--url-map") Environment.SetEnvironmentVariable("GAME_URL_MAP", args[i + 1]);
				else if (args[i] == "--platform") platform = args[i + 1];
				else if (args[i] == "--language") language = args[i + 1];
				else if (args[i] == "--deep-link") FB.DeepLink = args[i + 1];
				else if (args[i] == "--portal-user") KongregatePage.UserId = long.Parse(args[i + 1]);
				else if (args[i] == "--replay") replay = System.IO.File.ReadAllText(args[i + 1]);
				else if (args[i] == "--build" && args[i + 1] == "development") Scenes.DevelopmentBuild = true;
				else
				{
					Console.Error.WriteLine("usage: Host [--data FOLDER] [--url-map PREFIX=FOLDER-OR-LOOPBACK-URL;...] [--platform NAME] [--language NAME] [--deep-link URL] [--portal-user ID] [--replay FILE] [--build development]  (or GAME_DATA_DIR, GAME_URL_MAP)");
					return 2;
				}
			}
			ProjectSettings.Apply();
			KongregatePage.Install();
			Scenes.RegisterAll();
			// The device: its platform (Application.platform) and its language, chosen as I2's language buttons choose it.
			if (platform != null) Engine.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
			// The web page the web build runs in (its bundles lie beside it: map this prefix with --url-map).
			if (Engine.InPage) Engine.AbsoluteURL = "https://game.example/Web.unity3d";
			if (language != null)
			{
				var choice = new GameObject("Language").AddComponent<I2.Loc.SetLanguage>();
				choice._Language = language;
				choice.SendMessage("OnClick");
				UnityEngine.Object.Destroy(choice.gameObject);
			}
			Console.WriteLine("== save and data folder: " + Engine.DataFolder);
			Scenes.Start();
			Player.Poll();
			// Half a second for the game to come up before the player's first input.
			Player.Step(30);
			// A recorded run (a level event's data) replays over the game that is up.
			if (replay != null) Recorder.PlayRecording(replay);
			Player.Run(Console.In);
			return 0;
		}
	}
}
