/*
 * Drives the startup loading screen and, when every load step has finished, hands off to the
 * PersistedElements scene. Awake starts the timing clock, initializes stats and registers sale
 * packages with the purchase manager. Start then runs the game config load, plugin setup and user
 * load, followed by the bundle config and remote config loads. The game config, bundle config and
 * remote config loads run as concurrent coroutines. Each finished step adds 0.2 to Progress, so
 * five steps fill the bar. Along the way, reportDeltaTime records labelled checkpoints that are
 * sent as stats events when loading completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;

/// <summary>
/// One timing checkpoint: SecondsFromStart is measured from Awake, and Seconds from the previous
/// checkpoint.
/// </summary>
public class LoadTiming
{
	public string Name;
	public double SecondsFromStart;
	public double Seconds;
}

// The script on PreLobby scene load, loads all the objects that are persisted
// throughout the game.

public class PreLobbyLogic : MonoBehaviour
{
	RemoteConfig config = new RemoteConfig();
	AsyncOperation Async = null;
	public Camera LoadCam;
	RemoteAssetManager AssetManager = new RemoteAssetManager();
	
	/// <summary>
	/// File names looked up under Application.persistentDataPath; a disk copy wins over the bundled
	/// resource only when its version is newer.
	/// </summary>
	public static string DISK_GAME_BYTES_NAME = "Game.bytes";
	public static string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";
	
	public LoadingBar ProgressBar;
	public tk2dSpriteCollectionData LocalLobbyCardSprites;
	private float progress = 0;
	private float Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = value;
			ProgressBar.Value = value;
			
			// The steps that add 0.2 are game config, user, bundle config, config (remote or
			// local) and lobby cards, which together reach 1.0 and trigger the hand-off below.
			if(value >= 1.0f)
			{
				UserManager.Instance.CheckPlayerLevelFallback();

				StatsManager.Instance.SessionStart();
				StatsManager.Instance.LogEvent("loadingFinish", new Dictionary<string, object>(), false, 0L, true, 0d, StatTarget.All);
				UserManager.Instance.Save(true);
				reportDeltaTime("Complete");
				
				flushLoadStats();
	
				Application.LoadLevel("PersistedElements");
			}
		}
	}

	bool remoteLoadCanceled;
	
	private IEnumerator Start()
	{
		Engine.Logger.LogHandlers += UnityEngine.Debug.Log;
		BundleConfig.CurrentPlatform = Util.GetPromoPlatform();
		LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
		ProgressBar.Value = 0;
		// A device held in portrait or lying flat is forced to landscape left for half a second,
		// then auto-rotation is re-enabled for the two landscape orientations only.
		switch(Input.deviceOrientation)
		{
			case DeviceOrientation.Portrait:
			case DeviceOrientation.PortraitUpsideDown:
			case DeviceOrientation.FaceUp:
			case DeviceOrientation.FaceDown:
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				yield return new WaitForSeconds(0.5f);
				Screen.orientation = ScreenOrientation.AutoRotation;
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
				break;
		}
		// Not awaited, so the game config load runs alongside the user load.
		StartCoroutine(LoadGameConfg());
		
		InitalizePlugins();
		// Waits for the user to be initialized, because LoadUserAndBundles reads
		// UserManager.Instance.User.
		yield return StartCoroutine(LoadUser());
		StartCoroutine(LoadUserAndBundles());
		// Started by name so that CancelConfigLoad can stop it with
		// StopCoroutine("LoadRemoteConfig").
		StartCoroutine("LoadRemoteConfig");
		
		LoadLobbyCards();
	}
	DateTime startTime;
	DateTime curTime;
	void Awake()
	{
		startTime = DateTime.Now;
		curTime = DateTime.Now;

		// Init Stats
		StatsManager.Instance.Init(true);

		// Keeps this object alive across Application.LoadLevel, so Update goes on running delayed
		// user actions in later scenes.
		DontDestroyOnLoad(this);
		// Flattens every package of every sale into the purchase manager's list before
		// InitPackages runs.
		if(PlatformConstants.Sales != null)
		{
			foreach(Sale sale in PlatformConstants.Sales)
			{
				foreach(List<SalePackage> subList in sale.Packages)
				{
					foreach(SalePackage package in subList)
					{
						PlatformConstants.PurchaseManager.Packages.Add(package);
					}
				}
				
			}
		}
		PlatformConstants.PurchaseManager.InitPackages();	

		reportDeltaTime("IAP Initialized");
	}
	
	public void SetUserAgent(string userAgentInfo)
	{
		// Expects "browser|version"; input without a pipe is ignored, and any parts after the
		// second are dropped.
		if (userAgentInfo.Contains("|"))
		{
			string[] userAgentSplit = userAgentInfo.Split('|');
			string user_browser = userAgentSplit[0];
			string user_browser_version = userAgentSplit[1];
		   
		    AmplitudeWeb.Instance.setBrowserInfo(user_browser, user_browser_version); 
		}
	}

	List<LoadTiming> LoadTimings = new List<LoadTiming> ();
	/// <summary>
	/// Counts for two progress steps: one for the user and one once the bundle config has been
	/// applied.
	/// </summary>
	private IEnumerator LoadUserAndBundles ()
	{
		User user = UserManager.Instance.User;
		
		reportDeltaTime("UserLoad");
		
		user.EnsureSetup ();
		Progress += 0.2f;
		UnityEngine.Debug.Log("User Loaded - " + user.UserID);
		
		StatsManager.Instance.SetUserId(user.UserID);
		
		yield return StartCoroutine(LoadBundleConfig(user));		
		reportDeltaTime("BundleConfig");
		AssetBundleManager.Instance.RefreshBundleConfig (); // have to do this after we've serverconfig set
		
		Progress += 0.2f;
	}

	void reportDeltaTime(string label)
	{
		DateTime now = DateTime.Now;
		// Example: a checkpoint at 3.0s after Awake, followed by one at 4.5s, gives the second
		// entry SecondsFromStart 4.5 and Seconds 1.5.
		LoadTimings.Add(new global::LoadTiming {
			Name = label, 
			SecondsFromStart = (now - startTime).TotalSeconds,
			Seconds = (now - curTime).TotalSeconds
		});
		curTime = now;
	}

	void flushLoadStats()
	{
		foreach(LoadTiming loadTime in LoadTimings)
		{
			// Each checkpoint becomes an event such as "LoadFunnelGameConfig". Convert.ToInt32
			// rounds halves to even, so 2.5 seconds is reported as "2".
			StatsManager.Instance.LogEvent("LoadFunnel" + loadTime.Name, new Dictionary<string, object> {
				{"FromStart", Convert.ToInt32(loadTime.SecondsFromStart).ToString()},
				{"Delta", Convert.ToInt32(loadTime.Seconds).ToString()},
			}, false, 0L, false, 0d, StatTarget.All);
		}
	}

	private IEnumerator LoadGameConfg ()
	{
		yield return StartCoroutine(LoadGameConfig());
		reportDeltaTime ("GameConfig");
		Progress += 0.2f;
	}
	
	private IEnumerator LoadRemoteConfig()
	{		
		// Now try to fetch a new version remotely!
		Invoke("CancelConfigLoad", 5f);
		yield return StartCoroutine(config.LoadFromWeb());
		// Clears the pending timeout once the web load has returned.
		CancelInvoke("CancelConfigLoad");
		// If the timeout already fired, the local config has already been applied and its progress
		// counted, so nothing is done here.
		if(!remoteLoadCanceled)
		{
			if(config.Loaded == true)
			{
				OnConfigLoaded();
				reportDeltaTime ("RemoteConfig");
				Progress += 0.2f;
			}
			else
			{
				// A web load that finished without loading falls back to disk, and this path still
				// adds the single config progress step.
				LoadLocalConfig();
			}
		}
	}
	
	private void LoadLocalConfig()
	{
		config.LoadFromDisk();
		OnConfigLoaded();
		reportDeltaTime ("LocalConfig");
		Progress += 0.2f;
	}
	
	private void OnConfigLoaded()
	{
		// Overrides are applied before the experiments are read, so the GetExperiment calls below
		// see the overridden values.
		UserManager.Instance.SetExperimentOverrides(config.ExperimentOverrides);
		GameConfig gameConfig = GameConfig.Instance;
		
		Dictionary<string, int> experiments = new Dictionary<string, int> ();
		experiments.Add ("E3", UserManager.Instance.GetExperiment ("E3"));
		experiments.Add ("ProgressiveEconomy", UserManager.Instance.GetExperiment ("ProgressiveEconomy"));
		gameConfig.SetExperimentValues (experiments);
		
		// JPF experiment
		int jpfVariant = UserManager.Instance.GetExperiment("JPF");
		// A variant of 0 leaves the default config tables unchanged.
		if(jpfVariant != 0)
		{
			Engine.GameConfig.Instance.LevelVariants.SetVariant(jpfVariant);
			Engine.GameConfig.Instance.MachineLevelVariants.SetVariant(jpfVariant);
			Engine.GameConfig.Instance.MachineBetVariants.SetVariant(jpfVariant);
			Engine.GameConfig.Instance.WheelRewardPayoutVariants.SetVariant(jpfVariant);
			Engine.GameConfig.Instance.WheelFTUEVariants.SetVariant(jpfVariant);
		}
		
		int achievementVariant = UserManager.Instance.GetExperiment("HRAchievementBalance");
		if (achievementVariant != 0)
		{
			Engine.GameConfig.Instance.AchievementVariants.SetVariant(achievementVariant);
			Engine.GameConfig.Instance.AchievementGroupRewardVariants.SetVariant(achievementVariant);
		}
	}
	
	public void CancelConfigLoad()
	{
		// Does nothing if the remote config has already loaded. Otherwise it flags the
		// cancellation so LoadRemoteConfig skips its own handling, then loads from disk.
		if(!config.Loaded)
		{
			remoteLoadCanceled = true;
			config.CancelWebLoad = true;
			StopCoroutine("LoadRemoteConfig");
			LoadLocalConfig();
		}
	}
	
	void Update()
	{
		// Runs every frame for as long as this object exists, which includes later scenes.
		UserManager.Instance.CheckAndRunDelayedActions();
	}
	
	private IEnumerator LoadUser()
	{
		// At least one persistence implementation must be configured before the user can be
		// initialized.
		if(PlatformConstants.Persistence.Length == 0)
		{
			throw new System.Exception("No persistence implementations set in PlatformConstants.cs");
		}
		
		yield return StartCoroutine(UserManager.Instance.Initialize());
	}

	private void InitalizePlugins()
	{
		// The Parse object is created only when a ParseConfig is present. It persists across
		// scenes.
		ParseConfig parseConfig = PlatformConstants.GetConfig<ParseConfig>();
		
		if(parseConfig != null)
		{
			GameObject parseObject = new GameObject("Parse");
			DontDestroyOnLoad(parseObject);
			parseObject.AddComponent<DynamicParseInitializeBehaviour>();
		}
	}
	
	// Load all cards on the cardSprites object
	public void LoadLobbyCards()
	{
		GameObject cardSpritesPrefab = Resources.Load( "LobbyCards Data/LobbyCards" ) as GameObject;
		// The sprite data is stored statically on LobbyLogic for later lobby use.
		LobbyLogic.LobbyCardData = cardSpritesPrefab.GetComponent<tk2dSpriteCollectionData>();
		Progress += 0.2f;
	}
	
	public IEnumerator LoadBundleConfig(User user)
	{
		bool loadedFromExternal = false;		
		
		// The disk copy is used only when its version is strictly greater than the bundled
		// resource's. For example, disk 12 against app 12 falls back to the bundled "Bundles"
		// asset.
		if(File.Exists(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME))
		{
			byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME);
			
			// First compare app and disk version number					
			bool diskIsNewerThanApp = false;
			using(Stream diskCheck = new MemoryStream(diskBytes))
			{
				TextAsset asset = Resources.Load("Bundles") as TextAsset;
				using(Stream appCheck = new MemoryStream(asset.bytes))
				{						
					int diskVersion = BundleConfig.FindVersionNumber(diskCheck);
					int appVersion = BundleConfig.FindVersionNumber(appCheck);
					Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
					if(diskVersion > appVersion)
					{				
						diskIsNewerThanApp = true;
					}
				}
			}
			
			if(diskIsNewerThanApp)
			{
				using(Stream fileStream = new MemoryStream(diskBytes))
				{
					BundleConfig bundle = new BundleConfig(fileStream);			
					UserManager.Instance.User.LastBundleConfig = bundle;
					loadedFromExternal = true;
					Debug.Log("Bundle file loaded from Disk");
				}
			}
		}
		
		if(!loadedFromExternal)
		{
			TextAsset asset = Resources.Load("Bundles") as TextAsset;
			using(Stream fileStream = new MemoryStream(asset.bytes))
			{
				BundleConfig bundle = new BundleConfig(fileStream);
				UserManager.Instance.User.LastBundleConfig = bundle;
				Debug.Log("Bundle file loaded locally");
			}
		}
		
		// The work above is synchronous; this yield only lets callers wait on this method as a
		// coroutine.
		yield return null;
	}
	
	public IEnumerator LoadGameConfig()
	{
		// Follows the same disk-versus-app version rule as LoadBundleConfig, but for the "Game"
		// resource, loaded into GameConfig.Instance.
		bool loadedFromDisk = false;		
		
		if(File.Exists(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME))
		{
			byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME);
			
			// First compare app and disk version number					
			bool diskIsNewerThanApp = false;
			using(Stream diskCheck = new MemoryStream(diskBytes))
			{
				TextAsset asset = Resources.Load("Game") as TextAsset;
				using(Stream appCheck = new MemoryStream(asset.bytes))
				{						
					int diskVersion = GameConfig.FindVersionNumber(diskCheck);
					int appVersion = GameConfig.FindVersionNumber(appCheck);
					Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
					if(diskVersion > appVersion)
					{				
						diskIsNewerThanApp = true;
					}
				}
			}
			
			if(diskIsNewerThanApp)
			{
				using(Stream fileStream = new MemoryStream(diskBytes))
				{
					GameConfig.Instance.LoadConfig(fileStream);
					loadedFromDisk = true;
					Debug.Log("Game file loaded from Disk");
				}
			}
		}
		
		if(!loadedFromDisk)
		{
			TextAsset asset = Resources.Load("Game") as TextAsset;
			using(Stream fileStream = new MemoryStream(asset.bytes))
			{
				GameConfig.Instance.LoadConfig(fileStream);
				Debug.Log("Game file loaded locally");
			}
		}
		
		yield return null;
	}
}
