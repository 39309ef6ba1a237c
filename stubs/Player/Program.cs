// Stand-in for the Unity player: starts the game as Unity does, by loading its first scene, PreLobby.
//   dotnet run --project stubs/Player [-- --data DIR] [--frames N]
// --data (or UNITY_PERSISTENT_DATA_PATH) is Application.persistentDataPath, where the user is saved.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int maxFrames = 900;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data")
				Host.PersistentDataPath = args[i + 1];
			else if (args[i] == "--frames")
				maxFrames = int.Parse(args[i + 1]);
		}
		if (Host.ResourcesFolder == null)
			Host.ResourcesFolder = Path.Combine(SourceRoot(), "002_Assets", "Resources");
		Console.WriteLine("Resources: " + Host.ResourcesFolder);
		Console.WriteLine("persistentDataPath: " + Application.persistentDataPath);

		int errors;
		string level = PreLobbyBoot.Run(maxFrames, out errors);
		Console.WriteLine("Level asked for: " + (level ?? "none") + " (after " + Time.frameCount + " frames)");
		if (errors > 0)
			Console.WriteLine("Errors logged: " + errors);
		return level != null && errors == 0 ? 0 : 1;
	}

	// The repository this file was built from.
	static string SourceRoot([CallerFilePath] string thisFile = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(thisFile)));
	}
}
