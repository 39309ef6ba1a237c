// Stand-in for the Unity engine: Time, Debug, Application, Resources, TextAsset, AsyncOperation and the
// asset bundle and cache classes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float timeValue;
		static float deltaTimeValue;
		static float realtimeValue;
		static int frameCountValue;
		static float timeScaleValue = 1f;
		static float levelLoadTime;
		static float fixedTimeValue;

		public static float time { get { return timeValue; } }
		public static float deltaTime { get { return deltaTimeValue; } }
		// Unscaled time of the simulated frames, so that runs are repeatable.
		public static float realtimeSinceStartup { get { return realtimeValue; } }
		public static float fixedTime
		{
			get { return fixedTimeValue; }
			internal set { fixedTimeValue = value; }
		}
		public static int frameCount { get { return frameCountValue; } }
		/// <summary>
		/// There is no setter, and timeScaleValue is 1 at start and after Reset, so Advance always
		/// makes deltaTime equal frameTime (frameTime 0.02 gives deltaTime 0.02), while Unity lets
		/// scripts change the scale.
		/// </summary>
		public static float timeScale { get { return timeScaleValue; } }
		public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }

		internal static void Advance(float frameTime)
		{
			frameCountValue++;
			deltaTimeValue = frameTime * timeScaleValue;
			timeValue += deltaTimeValue;
			realtimeValue += frameTime;
		}

		internal static void LevelLoaded()
		{
			levelLoadTime = timeValue;
		}

		internal static void Reset()
		{
			timeValue = 0f;
			deltaTimeValue = 0f;
			realtimeValue = 0f;
			frameCountValue = 0;
			timeScaleValue = 1f;
			levelLoadTime = 0f;
			fixedTimeValue = 0f;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + Text(message));
		}

		public static void LogException(Exception e)
		{
			Console.Error.WriteLine("Exception: " + e);
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public enum RuntimePlatform
	{
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		static readonly List<string> openedUrls = new List<string>();
		static int targetFrameRateValue = -1;

		public static string persistentDataPath { get { return Host.PersistentDataPath; } }

		/// <summary>
		/// Always LinuxPlayer, whatever machine runs the code, where Unity reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// There is no network here.
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		// The last level asked for; no scene is built.
		public static string loadedLevelName { get { return Host.loadedLevel; } }

		public static int targetFrameRate
		{
			// The value is stored in a private field that only Reset touches, so frame pacing does
			// not follow it as in Unity, and there is no getter.
			set { targetFrameRateValue = value; }
		}

		public static void LoadLevel(string name)
		{
			Host.RequestLevel(name, false, null);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Host.RequestLevel(levelName, false, op);
			return op;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			Host.RequestLevel(index.ToString(), true, op);
			return op;
		}

		// No browser here: the address is only recorded.
		public static void OpenURL(string url)
		{
			openedUrls.Add(url);
		}

		// No web page hosts the player: the script is not run.
		public static void ExternalEval(string script)
		{
		}

		public static void Quit()
		{
			Host.QuitApplication();
		}

		internal static void Reset()
		{
			openedUrls.Clear();
			targetFrameRateValue = -1;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;

		public bool isDone { get { return done; } }

		/// <summary>
		/// Only 0 before Complete and 1 after, with none of the intermediate values Unity reports
		/// while a load runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }

		internal void Complete()
		{
			done = true;
		}
	}

	public class TextAsset : Object
	{
		byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes { get { return data; } }

		public string text { get { return Encodings.Decode(data); } }
	}

	static class Encodings
	{
		// UTF-8 text, or the encoding its byte order mark names.
		internal static string Decode(byte[] data)
		{
			if (data == null)
				return null;
			using (StreamReader reader = new StreamReader(new MemoryStream(data), new UTF8Encoding(false), true))
				return reader.ReadToEnd();
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] prefabExtension = { ".prefab" };

		// An object served by Host.RegisterResource, else a text or binary file of that name (without its
		// extension) under Host.ResourcesFolder as a TextAsset, else a .prefab file of it as a prefab GameObject;
		// null when there is none.
		public static Object Load(string path)
		{
			Object asset;
			if (Host.TryGetRegistered(path, out asset))
				return asset;
			if (Host.loadedResources.TryGetValue(path, out asset) && asset.Live)
				return asset;
			string folder = Host.ResourcesFolder;
			if (folder == null)
				return null;
			string file = FindFile(folder, path, textExtensions);
			if (file != null)
				asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			else if ((file = FindFile(folder, path, prefabExtension)) != null)
				asset = LoadPrefab(Path.GetFileName(path), file);
			else
				return null;
			Host.loadedResources[path] = asset;
			return asset;
		}

		// A <name>.prefab text file lists the type names of the prefab's components, one a line; a line
		// "field: value" under a component sets that serialized field of it, the value written in JSON.
		static GameObject LoadPrefab(string name, string file)
		{
			GameObject go = Host.CreatePrefab(name);
			Component component = null;
			foreach (string line in File.ReadAllLines(file))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					System.Reflection.FieldInfo field = component.GetType().GetField(line.Substring(0, colon).Trim());
					field.SetValue(component, System.Text.Json.JsonSerializer.Deserialize(line.Substring(colon + 1), field.FieldType,
						new System.Text.Json.JsonSerializerOptions { IncludeFields = true }));
				}
				else if (line.Trim().Length > 0)
					component = go.CreateComponent(FindType(line.Trim()));
			}
			return go;
		}

		static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null)
					return type;
			}
			return null;
		}

		// The file of that name with one of the extensions; names match regardless of case, as in Unity.
		static string FindFile(string folder, string path, string[] extensions)
		{
			string[] parts = path.Split('/');
			string dir = folder;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
				if (dir == null)
					return null;
			}
			if (!Directory.Exists(dir))
				return null;
			string[] files = Directory.GetFiles(dir);
			foreach (string extension in extensions)
			{
				string file = Match(files, parts[parts.Length - 1] + extension);
				if (file != null)
					return file;
			}
			return null;
		}

		static string Match(string[] entries, string name)
		{
			string loose = null;
			foreach (string entry in entries)
			{
				string entryName = Path.GetFileName(entry);
				if (entryName == name)
					return entry;
				if (loose == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
					loose = entry;
			}
			return loose;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the operation is already done when returned, whereas Unity
			// frees the assets no longer referenced.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		Object main;

		internal AssetBundle()
		{
		}

		public Object mainAsset { get { return main; } }

		public bool Contains(string name)
		{
			return assets.ContainsKey(name);
		}

		public Object LoadAsset(string name)
		{
			Object asset;
			return assets.TryGetValue(name, out asset) ? asset : null;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			// Already finished on return, as the request's constructor calls Complete, whereas
			// Unity loads the asset in the background.
			return new AssetBundleRequest(LoadAsset(name));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in assets.Values)
					o.destroyed = true;
			}
			assets.Clear();
			main = null;
			destroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object loaded;

		internal AssetBundleRequest(Object asset)
		{
			loaded = asset;
			Complete();
		}

		public Object asset { get { return loaded; } }
	}

	// Remembers which bundle versions have been downloaded through WWW.LoadFromCacheOrDownload.
	public static class Caching
	{
		static readonly HashSet<string> cached = new HashSet<string>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			return cached.Contains(url + "#" + version);
		}

		public static bool CleanCache()
		{
			cached.Clear();
			return true;
		}

		internal static void Add(string url, int version)
		{
			cached.Add(url + "#" + version);
		}

		internal static void Reset()
		{
			cached.Clear();
		}
	}
}
