/*
 * Keeps one persistent manager that fetches remote game content and fills Unity's asset bundle
 * cache. DownloadNewGameDataAndLobbyCards runs once per session: it saves the game data file to
 * persistent storage and caches the lobby cards bundle. RefreshBundleConfig builds LoadQueue from
 * the user's bundle config. PreloadLoop then passes queued bundles one at a time to Preload, and
 * PromoteDownload calls Preload directly, outside the queue. CurrentDownloads is shared state:
 * Preload adds and removes entries, PromoteDownload and GetProgress read it, and a bundle already
 * in it is not started again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;

public class AssetBundleManager : MonoBehaviour {

	#region InstanceInstantiation Pattern
	private string platformFolder = "Android/";
	/// <summary>
	/// Maps each bundle being fetched to its current request; Preload replaces the value on each
	/// retry, so GetProgress always follows the live request.
	/// </summary>
	private Dictionary<BundleDescription,WWW> CurrentDownloads;
	/// <summary>
	/// Stays null until RefreshBundleConfig runs; UpdatePreloadQueue needs it to exist, and
	/// PreloadLoop creates it if needed.
	/// </summary>
	private Queue<BundleDescription> LoadQueue;
	private static AssetBundleManager instance;
	AssetBundleManager()  {CurrentDownloads = new Dictionary<BundleDescription, WWW>();}
	
	public event Action OnLoadError;

	public bool PromotedDownloadFailure = false;

	/// <summary>
	/// Returns the cached instance, else one found in the scene, else a new GameObject that carries
	/// one.
	/// </summary>
	public static AssetBundleManager Instance
	{
		get 
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(AssetBundleManager)) as AssetBundleManager;
				
				if (instance == null)
				{
					instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				}
			}
			return instance; 
		}
	}
#endregion
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// Set before the request, so a fetch that fails is not tried again this session.
	/// </summary>
	private bool attemptedDownloadThisSession = false;
	public void DownloadNewData() {
		StartCoroutine(DownloadNewGameDataAndLobbyCards());
	}

	public IEnumerator DownloadNewGameDataAndLobbyCards() {
		Debug.Log("Kicking off config update");
		// When offline, nothing happens and the flag stays false, so a later call can still try.
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			if(!attemptedDownloadThisSession) {
				attemptedDownloadThisSession = true;
				using(WWW gamewww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Game.bytes")) {
					yield return gamewww;
					if(string.IsNullOrEmpty(gamewww.error)) {
						System.IO.Stream stream = new System.IO.MemoryStream(gamewww.bytes);
						Debug.Log("Game file loaded from Net");
						// On a network error this write is skipped and any file already on disk is
						// kept.
						System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_GAME_BYTES_NAME,gamewww.bytes);
					}
				}
				
				// LoadFromCacheOrDownload stores the bundle in Unity's cache, so this only has to
				// run when that version is not cached yet.
				if(!Caching.IsVersionCached(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d",UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion)) {
					using(WWW cardswww = WWW.LoadFromCacheOrDownload(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d",UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion)) {
						yield return cardswww;
						if(string.IsNullOrEmpty(cardswww.error)) {
							Debug.Log("Lobby cards loaded from net");
						}
					}
				}
			}
		}
	}
	
	public void RefreshBundleConfig() {
		// A fresh queue drops entries for bundles no longer in the config before it is filled
		// again.
		LoadQueue = new Queue<BundleDescription>();
		UpdatePreloadQueue();
	}
	
	public bool IsMachineLoaded(string name){
		// A bundle counts as loaded when its URL and version are in the cache; unknown names give
		// false.
		BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(b => b.Name == name);
		
		if(bundle != null) {
			string url = GetBundleUrl(bundle);
			return Caching.IsVersionCached(url, bundle.Version);
		}
		return false;
	}

	public void PromoteDownload(string name) {
		BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(b => b.Name == name);
		if(bundle != null) {
			// A bundle already in CurrentDownloads is left alone, so the same bundle never gets a
			// second download.
			if(!CurrentDownloads.ContainsKey(bundle)) {
				//promote dl
				StartCoroutine(Preload(bundle,true));
			}
		}
	}

	public void UpdatePreloadQueue() {
		foreach(BundleDescription bundle in UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))) {
			// Enqueues remote bundles unlocked at the player's level, for example PreloadLevel 5
			// from level 5 onward, unless they are cached or already queued.
			if(bundle.LoadType == "Remote") {
				if(bundle.PreloadLevel <= UserManager.Instance.User.Level.LevelNum) {
					if(!IsMachineLoaded(bundle.Name) && ! LoadQueue.Contains(bundle)) {
						LoadQueue.Enqueue(bundle);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Preloads at most one bundle per pass and waits for it to finish, so frequency is the pause
	/// after each download; the loop runs until the coroutine is stopped.
	/// </summary>
	public IEnumerator PreloadLoop(float delay = 10, float frequency = 30) {
		yield return new WaitForSeconds(delay);
		if(LoadQueue == null) {
			RefreshBundleConfig();
		}
		while(true) {
			if(LoadQueue.Count > 0) {
				yield return StartCoroutine(Preload(LoadQueue.Dequeue()));
			}
			yield return new WaitForSeconds(frequency);
		}
	}
	
	public IEnumerator Preload(BundleDescription bundle, bool promoted = false) {
		StatsManager.Instance.LogEvent("MachinePreLoadStart", new Dictionary<string, object>() { { "machine", bundle.Name }});
		AssetBundleLoader loader = new AssetBundleLoader();
		
		string url = GetBundleUrl(bundle);
		int version = bundle.Version;
		string assetName = bundle.Name;

		// The cache must be ready before IsVersionCached and LoadFromCacheOrDownload are called.
		while(!Caching.ready) {
			yield return null;
		}

		// Read before the download, so the stat at the end can tell a cache hit from a network
		// fetch.
		bool cached = Caching.IsVersionCached(url, version);

		// Checked after the wait for the cache, so it also catches a download that PromoteDownload
		// started in the meantime.
		if(CurrentDownloads.ContainsKey(bundle)) {
			yield break;
		}

		WWW download = WWW.LoadFromCacheOrDownload(url, version);
		CurrentDownloads.Add(bundle, download);

		yield return download;
		int retryCount = 0;
		bool success = true;

		// Passes with retryCount 0, 1 and 2 retry the request; on the fourth pass the failure is
		// logged and the loop ends with success false.
		while(download.error != null || download.assetBundle == null) {
			if(retryCount != 0) {
				StatsManager.Instance.LogEvent("MachinePreLoadRetry", new Dictionary<string, object>() { { "machine", bundle.Name }});
			}
			success = false;
			if(retryCount > 2) {
				StatsManager.Instance.LogEvent("MachinePreLoadFail", new Dictionary<string, object>() { { "machine", bundle.Name }});
				break;
			}
			retryCount++;
			Debug.Log("[HTTP FAIL] ATTEMPTING RELOAD " + url + download.error);
			bool suspectCorrupt = false;
			// No error but no bundle: the request is made again with a CRC argument of 1, and a
			// CRC error from that attempt is handled at the end of this pass.
			if(download.error == null) {
				Debug.LogError("[HTTP FAIL] EMPTY BUNDLE, SUSPECT CORRUPT " + url);
				download.Dispose();
				suspectCorrupt = true;
				download = WWW.LoadFromCacheOrDownload(url, version, 1);

			} else {
				Debug.LogError("[HTTP FAIL] RETRYING ON ERROR" + url + ":" + download.error);
				if(download.error.Contains("CRC")) {
					// if of type resource exceptions , attempt to load with the proper CRC value
					string[] parts = download.error.Split(' ');
					uint crc = 0;
					// Takes the sixth space-separated word of the error and drops its dots before
					// the hex parse; for example, "abc123." becomes 0xABC123.
					crc = Convert.ToUInt32(parts[5].Replace(".", string.Empty),16); // CRC format is in hex without the leading 0x
					Debug.Log("NEW CRC2 IS " + crc);
					download.Dispose();
					download = WWW.LoadFromCacheOrDownload(url, version, crc);
				} 
				else {
					download.Dispose();
					download = WWW.LoadFromCacheOrDownload(url, version);
				}
			}
			// Keeps the map pointing at the new request so GetProgress follows it.
			CurrentDownloads[bundle] = download;
			yield return download;
			Debug.Log("[HTTP FAIL] RETRYING COMPLETED " + url);
			if(download.error != null) {
				//corrupt loads HTTP cleanly (200) but are unable to load from cache, attempting again with CRC
				if(suspectCorrupt && download.error.Contains("CRC")) {
					Debug.LogError("[HTTP FAIL] CRC CHECK " + url + download.error);
					string[] parts = download.error.Split(' ');
					uint crc = 0;
					crc = Convert.ToUInt32(parts[5].Replace(".", string.Empty),16); // CRC format is in hex without the leading 0x
					download.Dispose();
					download = WWW.LoadFromCacheOrDownload(url, version, crc);
					CurrentDownloads[bundle] = download;
					yield return download;
				} else {
					Debug.LogError("[HTTP FAIL] RETRY HIT ERROR " + url + download.error);
				}
			} 
			else if(download.assetBundle != null) {
				Debug.Log("[HTTP FAIL] RETRY SUCCEEDED " + download.assetBundle);
				//found the bundle.
				success = true;
				break;
			}
		}

		// Preload only fills the cache, so the bundle is unloaded at once; false keeps any assets
		// already loaded from it.
		if(success) {
			if(cached) {
				StatsManager.Instance.LogEvent("MachinePreLoadedFromCache", new Dictionary<string, object>() { { "machine", bundle.Name }});
			}else {
				StatsManager.Instance.LogEvent("MachinePreLoadedFromNet", new Dictionary<string, object>() { { "machine", bundle.Name }});
			}
			AssetBundle data = download.assetBundle;
			download.Dispose();
			download = null;
			data.Unload(false);
		} else {
			download.Dispose();
			if(OnLoadError != null) {
				OnLoadError();
			}
		}
		// Removed on both success and failure, so PromoteDownload can start this bundle again
		// later.
		CurrentDownloads.Remove(bundle);
	}

	/// <summary>
	/// Gives 0 when no download with this name is in flight, which includes finished or cached
	/// bundles.
	/// </summary>
	public float GetProgress(string name) {
		foreach(BundleDescription bundle in CurrentDownloads.Keys) {
			if(bundle.Name == name) {
				return CurrentDownloads[bundle].progress;
			}
		}
		return 0f;
	}
	
	public static string GetBundleUrl(BundleDescription bundle) {
		// IsMachineLoaded and Preload both use this URL, so their cache checks match the
		// downloads.
		string platform = "Android/";
		return bundle.GetURL(platform,PlatformConstants.GAME_VERSION + "/");
	}
}
