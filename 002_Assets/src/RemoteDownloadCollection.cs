/*
 * Tracks a batch of RemoteAsset downloads by hooking each asset's OnComplete and counting
 * callbacks against the assets added, with a deadline after which IsDownloading reports false;
 * Tk2dUtil separately points a tk2d sprite at a new texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RemoteDownloadCollection
{
	public RemoteDownloadCollection(TimeSpan? timeout = null)
	{
		if(timeout == null)
			TimeoutDate = DateTime.Now + TimeSpan.FromMinutes(10);
		else
			TimeoutDate = DateTime.Now + (TimeSpan)timeout;

		Assets = new List<RemoteAsset>();
		LoadedAssets = new List<RemoteAsset>();
	}

	List<RemoteAsset> Assets { get; set; }
	DateTime TimeoutDate { get; set; }

	public List<RemoteAsset> LoadedAssets { get; set; }

	public void Add(RemoteAsset asset)
	{
		// Assets must be added before they complete, because RemoteAssetManager fires OnComplete
		// once and then clears it; failed downloads also call back and count as loaded.
		asset.OnComplete += OnAssetLoaded;
		Assets.Add(asset);
	}

	void OnAssetLoaded(RemoteAsset asset)
	{
		LoadedAssets.Add(asset);
	}

	public bool IsDownloading
	{
		get
		{
			return DateTime.Now < TimeoutDate && !DidComplete();
		}
	}

	public bool DidComplete()
	{
		return LoadedAssets.Count >= Assets.Count;
	}
}

public static class Tk2dUtil
{
	public static void SwitchToTexture(this tk2dSprite sprite, Texture2D texture)
	{
		Renderer r = sprite.GetComponent<Renderer>();

		r.material.mainTexture = texture;

		// Reset the mesh UVs so the new texture covers the whole sprite
		MeshFilter mesh = sprite.GetComponent<MeshFilter>();
		Vector2[] uv = mesh.sharedMesh.uv;

		uv[0] = new Vector2(0.0f, 0.0f);
		uv[1] = new Vector2(1.0f, 0.0f);
		uv[2] = new Vector2(0.0f, 1.0f);
		uv[3] = new Vector2(1.0f, 1.0f);

		mesh.sharedMesh.uv = uv;
	}
}
