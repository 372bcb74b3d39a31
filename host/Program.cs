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
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") Environment.SetEnvironmentVariable("GAME_DATA_DIR", args[i + 1]);
				else if (args[i] == "--url-map") Environment.SetEnvironmentVariable("GAME_URL_MAP", args[i + 1]);
				else
				{
					Console.Error.WriteLine("usage: Host [--data FOLDER] [--url-map PREFIX=TARGET,...]  (or GAME_DATA_DIR, GAME_URL_MAP)  |  Host --tool NAME");
					return 2;
				}
			}
			KongregatePage.Install();
			Scenes.RegisterAll();
			Console.WriteLine("== save and data folder: " + Engine.DataFolder);
			Scenes.Start();
			Player.Poll();
			Player.Run(Console.In);
			return 0;
		}
	}
}
