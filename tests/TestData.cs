using System.IO;
using System.Runtime.CompilerServices;
using Engine;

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

		public static GameConfig LoadGameConfig()
		{
			using (Stream stream = Open("Game"))
				GameConfig.Instance.LoadConfig(stream);
			return GameConfig.Instance;
		}
	}
}
