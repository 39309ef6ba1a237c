/*
 * Queues remote asset downloads by URL and runs up to ConcurrentRequests of them at once as
 * coroutines on UnityRunner.Instance. Load dedupes through PendingRequests and adds the asset to
 * the priority-sorted OutgoingQueue. ProcessQueue moves assets into InFlight and starts LoadAsset,
 * which fetches the URL, lets the subclass's Process build a texture, lobby prefab or machine,
 * fires OnComplete and refills the freed slot. URLs are built from PlatformConstants and the fixed
 * Android folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;


public class SwappedIndex
{
	public int Source;		// The index on the machine being swapped
	public int Target;		// The index on the real machine we are pulling information from
	public Symbol SymbolOverride;			// If SymbolOverride != null, use this symbol instead of whatever was there originally
	public int SubPartOverride;
	public int TotalPartsOverride;
	public int DimensionPartsOverride;
}

public class StickySwappedIndex
{
	public int Source;						// The index on the machine being swapped
	public Symbol SwappedSymbol;			// The swapped symbol
}

public class RemoteAssetManager
{
	/// <summary>
	/// Callers get the asset object back at once and read its fields after OnComplete fires; a
	/// second call for a URL still pending returns the first object and ignores the new version and
	/// priority.
	/// </summary>
	public T Load<T>(string url, int version = 0, int priority = 10) where T : RemoteAsset, new()
	{
		// If this asset was already requested, return that asset again
		// This happens when requesting the same URL twice before it's finished downloading
		if(PendingRequests.ContainsKey(url))
			return PendingRequests[url] as T;

		T newAsset = new T();
		newAsset.Url = url;
		newAsset.Version = version;
		newAsset.Priority = priority;

		PendingRequests.Add(url, newAsset);
		OutgoingQueue.Add(newAsset);
		// CompareTo sorts ascending by Priority and ProcessQueue takes from the end, so the
		// highest Priority starts first: queued 5, 10, 20 become [5, 10, 20] and 20 goes out
		// first. List.Sort is not stable, so equal priorities have no set order.
		OutgoingQueue.Sort();

		UnityRunner.Instance.QueueAction(ProcessQueue);

		return newAsset;
	}

	public RemoteLobby LoadLobby(LobbyConfig config)
	{
		string url = PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + Util.GetPromoPlatform() + "/Lobbies/" + config.Filename;
		int version = config.Version;
		RemoteLobby remoteAsset = Load<RemoteLobby>(url, version);
		remoteAsset.Config = config;

		return remoteAsset;
	}

	public RemoteMachine LoadMachine(BundleDescription bundle)
	{
		string url = GetBundleUrl(bundle);
		int version = bundle.Version;
		RemoteMachine remoteAsset = Load<RemoteMachine>(url, version);
		remoteAsset.Bundle = bundle;

		return remoteAsset;
	}

	private static string GetPlatformFolder()
	{
		string platform = "Android";
		
		return platform + "/";
	}

	public static string GetBundleUrl(BundleDescription bundle)
	{
		string platform = GetPlatformFolder();
		return bundle.GetURL(platform, PlatformConstants.GAME_VERSION + "/");
	}

	public static string GetLobbyCardUrl(BundleDescription bundle, CardSize cardSize)
	{
		string bundleUrl = GetBundleUrl(bundle);
		// Cuts the file name and the platform folder off the end of the bundle URL, so a URL
		// ending in Android/Foo.unity3d loses 19 characters and leaves its parent folder; this
		// holds only when the URL ends with exactly those two parts.
		bundleUrl = bundleUrl.Substring(0, bundleUrl.Length - (bundle.FileName.Length + GetPlatformFolder().Length));
		bundleUrl += "LobbyCards/";

		string textureUrl;
		if (cardSize == CardSize.Tall)
			textureUrl = bundleUrl + bundle.Name + "Tall.png";
		else
			textureUrl = bundleUrl + bundle.Name + ".png";

		return textureUrl;
	}

	private void ProcessQueue()
	{
		// The cap counts only InFlight assets, so a call made while all slots are busy does
		// nothing and queued assets wait for a LoadAsset to finish and call back in.
		while(OutgoingQueue.Count > 0 && InFlight.Count < ConcurrentRequests)
		{
			int lastIndex = OutgoingQueue.Count - 1;
			RemoteAsset asset = OutgoingQueue[lastIndex];
			OutgoingQueue.RemoveAt(lastIndex);
			InFlight.Add(asset);

			UnityRunner.Instance.StartCoroutine(LoadAsset(asset));
		}
	}

	IEnumerator LoadAsset(RemoteAsset request)
	{
		request.WWW = new WWW(request.Url);
		yield return request.WWW;

        if (!string.IsNullOrEmpty(request.WWW.error))
		{
			Debug.LogError(request.WWW.error + " for " + request.Url);
		}
		else
		{
			// Unity runs the returned enumerator as a nested coroutine, so a lobby or machine
			// finishes its async asset load before the request is marked done.
			yield return request.Process();
		}

		InFlight.Remove(request);
		PendingRequests.Remove(request.Url);

		// OnComplete runs on failure too, with the error left on WWW, and is cleared so it fires
		// only once.
		if(request.OnComplete != null)
		{
			request.OnComplete(request);
			request.OnComplete = null;
		}

		ProcessQueue();
	}

	private static int ConcurrentRequests = 6;

	private List<RemoteAsset> OutgoingQueue = new List<RemoteAsset>();
	private Dictionary<string, RemoteAsset> PendingRequests = new Dictionary<string, RemoteAsset>();

	private List<RemoteAsset> InFlight = new List<RemoteAsset>();
}

public abstract class RemoteAsset : IDisposable, IComparable<RemoteAsset>
{
	public string Url { get; set; }
	public int Version { get; set; }

	public int Priority { get; set; }
	public int RetryCount { get; set; }

	public WWW WWW { get; set; }
	public Action<RemoteAsset> OnComplete { get; set; }

	public abstract IEnumerator Process();

	public bool IsCached()
	{
		return Caching.IsVersionCached(Url, Version);
	}

	public virtual void Dispose()
	{
		WWW.Dispose();
	}

	public int CompareTo(RemoteAsset other)
	{
		return Priority.CompareTo(other.Priority);
	}
}

public class RemoteTexture : RemoteAsset
{
	public Texture2D Texture { get; set; }

	public override IEnumerator Process()
	{
		Texture = WWW.texture;
		return null;
	}

	public override void Dispose()
	{
		Texture = null;
		base.Dispose();
	}
}

public class RemoteLobby : RemoteAsset
{
	public LobbyConfig Config { get; set; }
	public GameObject LobbyPrefab { get; set; }

	public override IEnumerator Process()
	{
		if (Config != null)
		{
			// The part of Filename before its first dot names the prefab, e.g. Beach.unity3d loads
			// Beach; unloading with false frees the bundle but keeps the loaded prefab.
			string prefabName = Config.Filename.Substring(0, Config.Filename.IndexOf("."));

			AssetBundle bundle = WWW.assetBundle;
			AssetBundleRequest bundleRequest = bundle.LoadAssetAsync(prefabName);

			yield return bundleRequest;

			LobbyPrefab = bundleRequest.asset as GameObject;
			bundle.Unload(false);
		}
	}

	public override void Dispose()
	{
		LobbyPrefab = null;
		Config = null;

		base.Dispose();
	}
}

public class RemoteMachine : RemoteAsset
{
	public BundleDescription Bundle { get; set; }

	public GameObject Machine { get; set; }

	public override IEnumerator Process()
	{
		AssetBundle assetBundle = WWW.assetBundle;
		if (String.IsNullOrEmpty(Bundle.Name))
		{
			// There is no specified asset, so assume the main asset
			Machine = assetBundle.mainAsset as GameObject;
		}
		else
		{
			AssetBundleRequest request = assetBundle.LoadAssetAsync(Bundle.Name);
			yield return request;

			Machine = request.asset as GameObject;
		}
	}
}

public abstract class RemoteBundleConfig : RemoteAsset
{
}
