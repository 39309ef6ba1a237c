using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// This class handles all of the logic and coroutines required to download an asset bundle,
// check for errors, and retry the download properly.

// To find the relevant coroutines, search for IEnumerator.

public class AssetBundleLoader {
	public UnityEngine.Object Machine;
	public AssetBundle Bundle;
	public WWW m_WWW;
	public bool warmCache = false;

	static AssetBundle SharedBundle;

	public IEnumerator LoadBundle(string url, int version, string machineName) {
		Machine = null;

		StatsManager.Instance.LogEvent("MachineLoadStart", new Dictionary<string, object> {{"machine", machineName}});

		while (!Caching.ready) {
			yield return null;
		}

		bool cached = Caching.IsVersionCached(url, version);
		if (cached && warmCache) {
			// Nothing to do when only warming the cache and the bundle is already cached
			yield break;
		}

		if (SharedBundle == null) {
			int lastIndex = url.LastIndexOf('/');
			string sharedUrlBase = url.Substring(0, lastIndex + 1);
			string sharedUrl = sharedUrlBase + "Shared.unity3d";
			Debug.Log("Loading shared bundle from: " + sharedUrl);
			WWW sharedRequest = WWW.LoadFromCacheOrDownload(sharedUrl, 1);
			yield return sharedRequest;
			if (sharedRequest.assetBundle != null) {
				SharedBundle = sharedRequest.assetBundle;
			}
			sharedRequest.Dispose();
		}
		else {
			Debug.Log("Using cached Shared bundle");
		}

		m_WWW = WWW.LoadFromCacheOrDownload (url, version);
		yield return m_WWW;

		int retryCount = 0;
		bool success = true;

		// At this point, either the request has a result, or there is an error
		while(m_WWW.error != null || m_WWW.assetBundle == null) {
			if(retryCount != 0) {
				StatsManager.Instance.LogEvent("MachineLoadRetry", new Dictionary<string, object> {{"machine", machineName}});
			}

			// Retry loading the assetbundle, sometimes it can fail
			success = false;

			if (retryCount > 2) {
				StatsManager.Instance.LogEvent("MachineLoadFail", new Dictionary<string, object> {{"machine", machineName}});
				m_WWW.Dispose();
				m_WWW = null;
				break;
			} else {
				retryCount++;
				Debug.Log("[HTTP FAIL] ATTEMPTING RELOAD " + url + m_WWW.error);
				bool suspectCorrupt = false;

				if(m_WWW.error == null) {
					// we got here as the result of an empty assetBundle
					Debug.LogError("[HTTP FAIL] EMPTY BUNDLE, SUSPECT CORRUPT " + url);
					m_WWW.Dispose();
					suspectCorrupt = true;
					m_WWW = WWW.LoadFromCacheOrDownload(url, version, 1);

				} else {
					//retry on any http error
					Debug.LogError("[HTTP FAIL] RETRYING ON ERROR" + url + ":" + m_WWW.error);
					//check for CRC error on local file, because then its corrupt
					if (m_WWW.error.Contains ("CRC")) {
						//then its corrupt
						//the CRC check just strips out an md4 hash id and checks it against the one passed in
						//so regenerating the crc number it wants here bypasses that and lets us re-dl as need be
						string[] parts = m_WWW.error.Split(' ');
						uint crc2 = 0;
						crc2 = System.Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);
						Debug.Log("NEW CRC2 IS " + crc2);

						m_WWW.Dispose ();
						m_WWW = WWW.LoadFromCacheOrDownload(url, version, crc2);
					} else {
						m_WWW.Dispose ();
						m_WWW = WWW.LoadFromCacheOrDownload(url, version);
					}
				}

				yield return m_WWW;

				Debug.Log("[HTTP FAIL] RETRYING COMPLETED " + url);

				if(m_WWW.error != null) {
					if(suspectCorrupt && m_WWW.error.Contains("CRC")) {
						Debug.LogError("[HTTP FAIL] CRC CHECK " + url + m_WWW.error);
						//the crc passed in is wrong, but we got a hole missing
						string[] parts = m_WWW.error.Split(' ');
						uint crc = 0;
						crc = System.Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);
						m_WWW.Dispose();
						m_WWW = WWW.LoadFromCacheOrDownload(url, version, crc);
						yield return m_WWW;
					} else {
						Debug.LogError("[HTTP FAIL] RETRY HIT ERROR " + url + m_WWW.error);
					}
				} else if(m_WWW.assetBundle != null) {
					// RETRY WORKS
					Debug.Log("[HTTP FAIL] RETRY SUCCEEDED " + m_WWW.assetBundle);
					success = true;
					break;
				}
			}
		}

		if(success) {
			if(cached) {
				StatsManager.Instance.LogEvent("MachineLoadedFromCache", new Dictionary<string, object> {{"machine", machineName}});
			} else {
				StatsManager.Instance.LogEvent("MachineLoadedFromNet", new Dictionary<string, object> {{"machine", machineName}});
			}

			if(warmCache) {
				Debug.Log("Request was only to warm the cache. Unloading assetBundle");

				m_WWW.assetBundle.Unload(true);

			} else {
				AssetBundle assetBundle = m_WWW.assetBundle;

				if (machineName == string.Empty || machineName == null) {
					Machine = assetBundle.mainAsset;
				} else {
					Machine = assetBundle.LoadAsset(machineName);
				}

				Bundle = assetBundle;
				
				SlotLoader.LatestLoader = this;
			}

			m_WWW.Dispose();
			m_WWW = null;
		}
	}

	public void Cleanup() {
		Bundle.Unload(false);
	}
}
