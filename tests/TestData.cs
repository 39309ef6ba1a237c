using System;
using System.IO;
using System.Runtime.CompilerServices;
using Engine;
using UnityEngine;

// GameConfig.Instance and the Unity stand-in are shared by every test: one test at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>The data that ships in 002_Assets/Resources, found from the test's folder.</summary>
	static class TestData
	{
		public static readonly string Root = RepoRoot();
		public static readonly string ResourcesFolder = Path.Combine(Root, "002_Assets", "Resources");

		static string RepoRoot([CallerFilePath] string thisFile = "")
		{
			return Path.GetDirectoryName(Path.GetDirectoryName(thisFile));
		}

		public static Stream Open(string name)
		{
			return new MemoryStream(File.ReadAllBytes(Path.Combine(ResourcesFolder, name + ".bytes")));
		}

		/// <summary>The Unity stand-in serves the shipped resources, and keeps this run's saves in a folder of its own.</summary>
		[ModuleInitializer]
		internal static void PointTheHostAtTheData()
		{
			Host.ResourcesFolder = ResourcesFolder;
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "slots-tests-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>A clean stand-in scene over the shipped resources, the Game workbook loaded and a new player
		/// holding the shipped bundles, as the pre-lobby sets them up.</summary>
		public static User StartGame()
		{
			Host.Reset();
			LoadGameConfig();
			UserManager.Instance.NewUser();
			UserManager.Instance.User.LastBundleConfig = new BundleConfig(Open("Bundles"));
			return UserManager.Instance.User;
		}

		public static GameObject Child(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent;
			return go;
		}

		public static GameConfig LoadGameConfig()
		{
			using (Stream stream = Open("Game"))
				GameConfig.Instance.LoadConfig(stream);
			return GameConfig.Instance;
		}
	}
}
