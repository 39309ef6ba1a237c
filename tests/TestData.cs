using System;
using System.IO;
using System.Reflection;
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

		/// <summary>As Unity loads a prefab or scene object: each object its inspector fields refer to is a child of it
		/// (count of them for an array; a sprite comes with its renderer), wired in turn down to depth levels.</summary>
		public static T Wire<T>(T c, int count = 3, int depth = 2) where T : Component
		{
			foreach (FieldInfo f in c.GetType().GetFields())
			{
				Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (depth == 0 || f.GetValue(c) != null || !(t == typeof(GameObject) || t.IsSubclassOf(typeof(Component))))
					continue;
				Array items = Array.CreateInstance(t, f.FieldType.IsArray ? count : 1);
				for (int i = 0; i < items.Length; i++)
				{
					GameObject go = Child(f.Name, c.transform);
					Component added = t == typeof(GameObject) ? null : go.GetComponent(t)
						?? (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
					if (added is tk2dBaseSprite)
						go.AddComponent<Renderer>();
					items.SetValue(added == null ? go : Wire(added, count, depth - 1), i);
				}
				f.SetValue(c, f.FieldType.IsArray ? items : items.GetValue(0));
			}
			return c;
		}

		/// <summary>A dialog prefab, wired, served where the dialog manager loads it.</summary>
		public static T Dialog<T>(string name, int count = 3) where T : DialogView
		{
			T dialog = Wire(Host.CreatePrefab(name).AddComponent<T>(), count);
			Host.RegisterResource("DialogPrefabs/" + name, dialog.gameObject);
			return dialog;
		}
	}
}
