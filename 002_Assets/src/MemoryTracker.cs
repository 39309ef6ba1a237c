using UnityEngine;
using System.Collections.Generic;

public class MemoryTracker : MonoBehaviour {

	public class MemoryStatus {
		public long FreeBytes;
		public long ReservedBytes;
		public long MaxBytes;
	}

	// Scales from bytes to mb.
	public const float SIZE_MB = 1048576.0F;

	public void Start() {
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(gameObject);

		// Start checking for memory.
		using ( AndroidJavaClass plugin = new AndroidJavaClass("com.calretro.memorytracker.MemoryTrackerProxy") ){
			plugin.CallStatic("setLowMemoryCallbackInfo", gameObject.name, "LowMemoryCallback");
			Debug.LogWarning("Called setLowMemoryCallbackInfo!");
		}
	}

	/*
	 * Does not check for a new memory status -- uses the one provided from Java.
	 */
	public void LowMemoryCallback(string memoryInfo) {
		MemoryStatus status = ParseStatus(memoryInfo);

		Debug.LogWarning(string.Format("Received low memory warning!\nFree: {0}\nReserved: {1}\nMax: {2}", status.FreeBytes, status.ReservedBytes, status.MaxBytes));

		float systemReserved = status.ReservedBytes / SIZE_MB;
		float systemFree = status.FreeBytes / SIZE_MB;
		float systemSize = status.MaxBytes > 0 ? status.MaxBytes / SIZE_MB : SystemInfo.systemMemorySize;

		var stats = new Dictionary<string, object> {

			// The level that was loaded when the QoSMemoryWarning fired.
			{ "scene",        Application.loadedLevelName },
			{ "uptime",       Time.realtimeSinceStartup },
			{ "latestMachine", string.IsNullOrEmpty(SlotLoader.LatestMachine) ? "none" : SlotLoader.LatestMachine },
			{ "systemReserved", systemReserved },
			{ "systemFree", systemFree },
			{ "systemMemorySize", systemSize },
			{ "percentSystemUsed", systemReserved / systemSize }

		};

		StatsManager.Instance.LogEvent("QoSMemoryWarning", stats);
	}

	/*
	 * Asks the native memory tracker proxy and returns a MemoryStatus object.
	 * If the information cannot be parsed, returns null.
	 */
	public static MemoryStatus GetCurrentMemoryStatus() {
		using ( AndroidJavaClass plugin = new AndroidJavaClass("com.calretro.memorytracker.MemoryTrackerProxy") ){
			string memoryInfo = plugin.CallStatic<string>("getMemoryStatus");
			return ParseStatus(memoryInfo);
		}
	}

	protected static MemoryStatus ParseStatus(string statusString) {
		// Handle pipe-separated values.
		if (!string.IsNullOrEmpty(statusString)) {
			var bits = statusString.Split('|');
			if (bits.Length == 3) {
				return new MemoryStatus {
					FreeBytes = System.Convert.ToInt64(bits[0]),
					ReservedBytes = System.Convert.ToInt64(bits[1]),
					MaxBytes = System.Convert.ToInt64(bits[2])
				};
			}
		}

		return null;
	}
}
