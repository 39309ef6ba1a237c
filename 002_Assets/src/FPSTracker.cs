/*
 * Samples the frame rate, shows it with a colour grade on a GUIText, and keeps a rolling history
 * of the averages. On a longer timer it builds a heartbeat event from memory figures, averages of
 * that history and pending gameplay stats, and logs it through StatsManager. Both timers count
 * down in Update and reset after firing.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPSTracker : MonoBehaviour
{
	public const float SIZE_MB = 1048576f;

	public float updateInterval = 0.5f;
	public float statsInterval = 60f;
	
	public string memoryValue = string.Empty;

	/// <summary>
	/// Newest average first, capped at 120 entries; at the default 0.5 s interval that covers one
	/// minute.
	/// </summary>
	private LinkedList<float> rollingFPS = new LinkedList<float>();

	private float accum;
	private int frames;
	private float timeLeftUpdate;
	private float timeLeftStats;

	private void Start()
	{
		if (!base.GetComponent<GUIText>())
		{
			UnityEngine.Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			// Without a GUIText the component disables itself, so Update never runs.
			base.enabled = false;
		}
		else
		{
			this.timeLeftUpdate = this.updateInterval;
			this.timeLeftStats = this.statsInterval;
			// The counter is hidden from the start; its text still updates each interval.
			base.GetComponent<GUIText>().enabled = false;
		}
	}

	private void Update()
	{
		this.timeLeftUpdate -= Time.deltaTime;
		this.timeLeftStats -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale, so a paused game (timeScale 0) contributes 0
		// FPS.
		this.accum += Time.timeScale / Time.deltaTime;
		this.frames++;
		if (this.timeLeftUpdate <= 0f)
		{
			// Example: 30 frames whose rates sum to 1740 give 58 FPS for the interval.
			float fps = this.accum / this.frames;
			this.rollingFPS.AddFirst(fps);
			if (this.rollingFPS.Count > 120)
			{
				this.rollingFPS.RemoveLast();
			}
			string text = string.Format("{0:F2} FPS", fps);
			if (!string.IsNullOrEmpty(this.memoryValue))
			{
				text += this.memoryValue;
			}
			base.GetComponent<GUIText>().text = text;
			// Below 10 shows red, 10 up to 30 shows yellow, and 30 and above shows green.
			if (fps < 10f)
			{
				base.GetComponent<GUIText>().material.color = Color.red;
			}
			else if (fps < 30f)
			{
				base.GetComponent<GUIText>().material.color = Color.yellow;
			}
			else
			{
				base.GetComponent<GUIText>().material.color = Color.green;
			}
			this.timeLeftUpdate = this.updateInterval;
			this.accum = 0f;
			this.frames = 0;
		}
		if (this.timeLeftStats <= 0f)
		{
			// Stats are sent only when the experiment value is 0; the stats timer resets either
			// way.
			if (UserManager.Instance.GetExperiment("SuppressQoS") == 0)
			{
				float gameAllocated = (float)UnityEngine.Profiler.GetTotalAllocatedMemory() / FPSTracker.SIZE_MB;
				float gameReserved = (float)UnityEngine.Profiler.GetTotalReservedMemory() / FPSTracker.SIZE_MB;
				float gameReservedUnused = (float)UnityEngine.Profiler.GetTotalUnusedReservedMemory() / FPSTracker.SIZE_MB;
				float systemReserved = 0f;
				float systemFree = 0f;
				float systemMemorySize = (float)SystemInfo.systemMemorySize;
				MemoryTracker.MemoryStatus currentMemoryStatus = MemoryTracker.GetCurrentMemoryStatus();
				if (currentMemoryStatus != null)
				{
					systemReserved = (float)currentMemoryStatus.ReservedBytes / FPSTracker.SIZE_MB;
					systemFree = (float)currentMemoryStatus.FreeBytes / FPSTracker.SIZE_MB;
					// A MaxBytes of zero or less keeps SystemInfo.systemMemorySize, which is
					// already in megabytes.
					systemMemorySize = ((currentMemoryStatus.MaxBytes <= 0L) ? systemMemorySize : ((float)currentMemoryStatus.MaxBytes / FPSTracker.SIZE_MB));
				}
				// percentSystemUsed is a fraction rather than a percentage: 512 MB reserved of
				// 2048 MB gives 0.25.
				Dictionary<string, object> memoryStats = new Dictionary<string, object>
				{
					{
						"scene",
						Application.loadedLevelName
					},
					{
						"uptime",
						Time.realtimeSinceStartup
					},
					{
						"latestMachine",
						string.IsNullOrEmpty(SlotLoader.LatestMachine) ? "none" : SlotLoader.LatestMachine
					},
					{
						"gameAllocated",
						gameAllocated
					},
					{
						"gameReserved",
						gameReserved
					},
					{
						"gameReservedUnused",
						gameReservedUnused
					},
					{
						"systemReserved",
						systemReserved
					},
					{
						"systemFree",
						systemFree
					},
					{
						"systemMemorySize",
						systemMemorySize
					},
					{
						"percentSystemUsed",
						systemReserved / systemMemorySize
					}
				};
				Dictionary<string, object> framerateStats = new Dictionary<string, object>
				{
					{
						"scene",
						Application.loadedLevelName
					},
					{
						"uptime",
						Time.realtimeSinceStartup
					},
					{
						"latestMachine",
						string.IsNullOrEmpty(SlotLoader.LatestMachine) ? "none" : SlotLoader.LatestMachine
					}
				};
				// At the default 0.5 s update interval, 2, 10, 30, 60 and 120 samples match the
				// seconds in the key names; a key is left out when the history is shorter.
				int count = 0;
				float sum = 0f;
				foreach (float sample in this.rollingFPS)
				{
					count++;
					sum += sample;
					if (count == 2)
					{
						framerateStats["interval-1"] = sum / (float)count;
					}
					else if (count == 10)
					{
						framerateStats["interval-5"] = sum / (float)count;
					}
					else if (count == 30)
					{
						framerateStats["interval-15"] = sum / (float)count;
					}
					else if (count == 60)
					{
						framerateStats["interval-30"] = sum / (float)count;
					}
					else if (count == 120)
					{
						framerateStats["interval-60"] = sum / (float)count;
					}
				}
				// Prefixing each key keeps the three sources apart in one flat event.
				Dictionary<string, object> heartbeat = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> memoryEntry in memoryStats)
				{
					heartbeat["QoSMemoryUsage_" + memoryEntry.Key] = memoryEntry.Value;
				}
				foreach (KeyValuePair<string, object> framerateEntry in framerateStats)
				{
					heartbeat["QoSFramerate_" + framerateEntry.Key] = framerateEntry.Value;
				}
				Dictionary<string, double> gameplayHeartbeatStatsData = StatsManager.Instance.GetGameplayHeartbeatStatsData();
				foreach (KeyValuePair<string, double> gameplayEntry in gameplayHeartbeatStatsData)
				{
					heartbeat["Gameplay_" + gameplayEntry.Key] = gameplayEntry.Value;
				}
				// Clearing after copying makes each heartbeat carry only the gameplay data
				// gathered since the previous one.
				StatsManager.Instance.ClearGameplayHeartbeatStatsData();
				StatsManager.Instance.LogEvent("HeartBeat", heartbeat, false, 0L, false, 0.0, StatTarget.All);
			}
			this.timeLeftStats = this.statsInterval;
		}
	}
}
