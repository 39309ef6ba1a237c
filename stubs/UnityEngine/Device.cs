// Stand-in for the Unity engine: audio, colliders, input, screen and device classes as plain holders.
// No sound is played, no physics is simulated and no input arrives.
using System;
using System.IO;
using System.Runtime.InteropServices;

// Fields that only a future input or physics source would fill.
#pragma warning disable 0649

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float lengthValue;

		// Length in seconds.
		public float length { get { return lengthValue; } }
	}

	// Plays nothing; a clip counts as playing for its length (or until stopped when it loops).
	public class AudioSource : Behaviour
	{
		AudioClip clipValue;
		float volumeValue = 1f;
		bool loopValue;
		bool playOnAwakeValue = true;
		bool playing;
		float startTime;

		public float volume
		{
			get { return volumeValue; }
			set { volumeValue = value; }
		}

		public AudioClip clip
		{
			set { clipValue = value; }
		}

		public bool loop
		{
			set { loopValue = value; }
		}

		public bool playOnAwake
		{
			set { playOnAwakeValue = value; }
		}

		// Playback position in seconds.
		public float time
		{
			set { startTime = Time.time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || (object)clipValue == null)
					return false;
				return loopValue || Time.time - startTime < clipValue.length;
			}
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}

		/// <summary>
		/// Plays nothing and leaves isPlaying as it was, unlike Unity, which plays the clip once at
		/// the source's volume scaled by volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class Collider : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			set { enabledValue = value; }
		}

		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

		// The world box of the collider's shape.
		public Bounds bounds
		{
			// The box is the same whether or not the collider is enabled, unlike Unity, which
			// gives an empty box for a disabled collider or one whose GameObject is inactive.
			get
			{
				Transform t = transform;
				Vector3 half = LocalSize * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(LocalCenter - half), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(t.TransformPoint(LocalCenter + corner));
				}
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 sizeValue = Vector3.one;
		Vector3 centerValue = Vector3.zero;

		public Vector3 size
		{
			get { return sizeValue; }
			set { sizeValue = value; }
		}

		public Vector3 center
		{
			set { centerValue = value; }
		}

		internal override Vector3 LocalCenter { get { return centerValue; } }
		internal override Vector3 LocalSize { get { return sizeValue; } }
	}

	public class Collider2D : Component
	{
	}

	public class Collision2D
	{
		internal GameObject other;

		public GameObject gameObject { get { return other; } }
	}

	// No physics is simulated: a ray hits nothing.
	public static class Physics
	{
		/// <summary>
		/// Hits nothing even when a collider lies on the ray, and hitInfo is always the default,
		/// unlike Unity, which tests the ray against the scene's colliders and fills hitInfo with
		/// the nearest hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		internal TouchPhase touchPhase;
		internal Vector2 touchPosition;

		public TouchPhase phase { get { return touchPhase; } }
		public Vector2 position { get { return touchPosition; } }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	// No input device: no touches, no mouse buttons, no keys.
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static ScreenOrientation orientationValue = ScreenOrientation.LandscapeLeft;
		static int sleepTimeoutValue = SleepTimeout.SystemSetting;
		static bool landscapeLeft = true, landscapeRight = true, portrait = true, portraitUpsideDown = true;

		// The size of the (absent) screen in pixels.
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }

		public static int sleepTimeout { set { sleepTimeoutValue = value; } }
		public static ScreenOrientation orientation { set { orientationValue = value; } }
		public static bool autorotateToLandscapeLeft { set { landscapeLeft = value; } }
		public static bool autorotateToLandscapeRight { set { landscapeRight = value; } }
		public static bool autorotateToPortrait { set { portrait = value; } }
		public static bool autorotateToPortraitUpsideDown { set { portraitUpsideDown = value; } }
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	// The machine the stand-in runs on.
	public static class SystemInfo
	{
		static string uniqueIdentifier;

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		/// <summary>
		/// Always 0 here, while Unity reports the graphics card's memory in megabytes.
		/// </summary>
		public static int graphicsMemorySize { get { return 0; } }
		public static int maxTextureSize { get { return 4096; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture.ToString(); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		// Made once and kept in the persistent data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueIdentifier == null)
				{
					string file = Path.Combine(Host.PersistentDataPath, "device-id");
					if (File.Exists(file))
						uniqueIdentifier = File.ReadAllText(file).Trim();
					if (string.IsNullOrEmpty(uniqueIdentifier))
					{
						uniqueIdentifier = Guid.NewGuid().ToString("N");
						File.WriteAllText(file, uniqueIdentifier);
					}
				}
				return uniqueIdentifier;
			}
		}
	}

	public static class Profiler
	{
		public static uint GetTotalAllocatedMemory()
		{
			return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
		}

		public static uint GetTotalReservedMemory()
		{
			return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue);
		}

		public static uint GetTotalUnusedReservedMemory()
		{
			long unused = GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false);
			return (uint)Math.Max(0L, Math.Min(unused, uint.MaxValue));
		}
	}

	// There is no Java runtime here: calls do nothing and give the default value.
	public class AndroidJavaClass : IDisposable
	{
		readonly string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void Dispose()
		{
		}
	}
}

namespace UnityEngine.UI
{
	// The scripts import this namespace but use none of its types.
	static class UnusedNamespace
	{
	}
}
