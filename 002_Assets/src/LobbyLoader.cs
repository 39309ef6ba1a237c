using System;
using System.Collections;
using Engine;
using UnityEngine;

/// <summary>
/// Wrapper around an asset bundle for the lobby representing the BG for the slot art
/// </summary>
public class LobbyLoader
{
    public WWW Request
    {
        get;
        private set;
    }

    public GameObject LobbyBG
    {
        get;
        private set;
    }

    public LobbyConfig LobbyConfig
    {
        get;
        private set;
    }

    public AssetBundle Asset
    {
        get;
        private set;
    }

    public LobbyLoader (LobbyConfig lobbyConfig)
    {
        LobbyConfig = lobbyConfig;
    }

    public bool IsCached ()
    {
        return Caching.IsVersionCached (GetAssetUrl (), LobbyConfig.Version);
    }

    public IEnumerator Load ()
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        Request = WWW.LoadFromCacheOrDownload (GetAssetUrl (), LobbyConfig.Version);

        // Request and wait for the desired page.
        yield return Request;
        Asset = Request.assetBundle;

        if (Asset != null)
        {
            // The prefab has the same name as the bundle
            string prefabName = LobbyConfig.Filename.Substring (0, LobbyConfig.Filename.IndexOf ("."));
            AssetBundleRequest prefabRequest = Asset.LoadAssetAsync (prefabName);
            yield return prefabRequest;

            LobbyBG = prefabRequest.asset as GameObject;
            Asset.Unload (false);
        }

        Request.Dispose ();
    }

    public string GetAssetUrl ()
    {
        return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + Util.GetPromoPlatform () + "/Lobbies/" + LobbyConfig.Filename;
    }
}
