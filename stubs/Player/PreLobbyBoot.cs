// Stand-in for the Unity player's part in the first scene, PreLobby: the scene's objects as the scene file would
// hold them (the PreLobbyLogic object, its loading bar with the bar's highlight sprite, its camera), then the
// frame loop until the scene asks for the next level. Everything else is the project's own code.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class PreLobbyBoot
{
	// Builds the scene and runs up to maxFrames frames until a level is asked for; returns its name, or null if
	// none was. errors: the errors and exceptions the stand-in logged meanwhile (Debug.LogError, LogException).
	public static string Run(int maxFrames, out int errors)
	{
		string level = null;
		Action<string> onLevel = delegate(string name) { level = name; };
		ErrorCounter counter = new ErrorCounter(Console.Error);
		Console.SetError(counter);
		Host.LevelRequested += onLevel;
		try
		{
			BuildScene();
			Host.RunUntil(delegate { return level != null; }, maxFrames);
		}
		finally
		{
			Host.LevelRequested -= onLevel;
			Console.SetError(counter.Inner);
		}
		errors = counter.Lines;
		return level;
	}

	// As a scene load does: every object is made and its inspector fields set before any Awake.
	static void BuildScene()
	{
		GameObject cameraObject = Inactive("LoadCamera", null);
		Camera camera = cameraObject.AddComponent<Camera>();

		GameObject barObject = Inactive("LoadingBar", null);
		LoadingBar bar = barObject.AddComponent<LoadingBar>();
		bar.HighlightSprite = Inactive("Highlight", barObject.transform).AddComponent<tk2dSlicedSprite>();

		GameObject logicObject = Inactive("PreLobbyLogic", null);
		PreLobbyLogic logic = logicObject.AddComponent<PreLobbyLogic>();
		logic.LoadCam = camera;
		logic.ProgressBar = bar;

		bar.HighlightSprite.gameObject.SetActive(true);
		cameraObject.SetActive(true);
		barObject.SetActive(true);
		logicObject.SetActive(true);
	}

	static GameObject Inactive(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	// Passes the error output through and counts its lines.
	class ErrorCounter : TextWriter
	{
		public readonly TextWriter Inner;
		public int Lines;

		public ErrorCounter(TextWriter inner)
		{
			Inner = inner;
		}

		public override Encoding Encoding { get { return Inner.Encoding; } }

		public override void Write(char value)
		{
			Inner.Write(value);
		}

		public override void WriteLine(string value)
		{
			Lines++;
			Inner.WriteLine(value);
		}
	}
}
