/*
 * Downloads a JSON cross-promotion list for the current platform and turns each entry into a
 * CrossPromotion. LoadFromWeb is a coroutine: it waits for the request, then
 * LoadDeserializedConfigObjectFromWeb returns the parsed top-level object, or null on a request
 * error. PopulateConfigData then appends the entries and sets Loaded. An exception during parsing
 * is logged, keeps any promotions already appended and leaves Loaded unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

using Engine;


public class CrossPromoConfig
{
	public bool Loaded;
	
	public List<CrossPromotion> CrossPromotions = new List<CrossPromotion>();

	public const string CONFIG_VERSION = "V_1.0";
	public const string CONFIG_NAME = "XPromo.txt";

	public CrossPromoConfig()
	{
	}

	public IEnumerator LoadFromWeb()
	{
		// The path is the remote base, the versioned folder, then the platform string joined
		// directly to the file name with no separator.
		string remotePath = PlatformConstants.REMOTE_BASE + "/CrossPromos/" + CONFIG_VERSION + "/Release/" + Util.GetPlatformString() + CONFIG_NAME;

		using (WWW remoteFile = new WWW(remotePath))
		{
			yield return remoteFile;

			try
			{
				Dictionary<string, object> onWebConfigObject = LoadDeserializedConfigObjectFromWeb(remoteFile);
				if(onWebConfigObject != null)
				{
					PopulateConfigData(onWebConfigObject);
				}
			}
			catch(Exception e)
			{
				UnityEngine.Debug.LogError(e.Message);
			}
		}
	}

	public Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(WWW remoteFile)
	{
		if (string.IsNullOrEmpty(remoteFile.error))
		{
			Dictionary<string, object> configObject = Json.Deserialize(remoteFile.text) as Dictionary<string, object>;

			return configObject;
		}

		return null;
	}

	public void PopulateConfigData(Dictionary<string, object> configObject)
	{
		// Without the cross_promos key the method returns before setting Loaded.
		if (!configObject.ContainsKey("cross_promos"))
		{
			return;
		}
		
		List<object> list = configObject["cross_promos"] as List<object>;
		foreach (object obj in list)
		{
			Dictionary<string, object> info = (Dictionary<string, object>)obj;
			
			CrossPromotion promotion = new CrossPromotion();
			// Entries missing any of the six required keys are skipped silently; optional keys
			// fall back to the defaults below.
			if ( !info.ContainsKey("promo_id") ||
				!info.ContainsKey("placement") ||
				!info.ContainsKey("asset") ||
				!info.ContainsKey("url") ||
				!info.ContainsKey("priority") ||
				!info.ContainsKey("game_code") )
			{
		    	continue;
			}
			
			promotion.ID = info["promo_id"] as string;
			promotion.Placement = info["placement"] as string;
			promotion.ImageURL = info["asset"] as string;
			promotion.LinkURL = info["url"] as string;
			// MiniJSON yields integers as long, so priority must be an integral number; a
			// fractional value would be a double and this cast would throw.
			promotion.Priority = (int)(long)info["priority"];
			promotion.Weight = (info.ContainsKey("weight"))?Util.FloatFromObject(info["weight"]):100f;
			// Defaults: weight 100, click limit 2 and time limit 1440 * 2 = 2880.
			promotion.ClickLimit = (info.ContainsKey("click_limit"))?Util.IntFromObject(info["click_limit"]):2;
			promotion.TimeLimit = (info.ContainsKey("time_limit"))?Util.IntFromObject(info["time_limit"]):(1440 * 2);
			promotion.GameCode = info["game_code"] as string;
			promotion.Filters = (info.ContainsKey("filters") && info["filters"] is List<object>)? MakeListString(info["filters"] as List<object>) : new List<string>();
			promotion.Experiments = (info.ContainsKey("experiments") && info["experiments"] is List<object>)? MakeListString(info["experiments"] as List<object>) : new List<string>();
			
			this.CrossPromotions.Add(promotion);
		}
		
		this.Loaded = true;
	}

	/// <summary>
	/// Keeps only string elements, so non-string filter or experiment entries are dropped.
	/// </summary>
	private List<string> MakeListString(List<object> source)
	{
		List<string> list = new List<string>();
		
		foreach( object obj in source)
		{
			if(obj is string)
			{
				list.Add(obj as string);
			}
		}
		
		return list;
	}
}
