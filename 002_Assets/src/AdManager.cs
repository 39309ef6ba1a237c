/*
 * Owner of the ads: the three network listeners, the ad placements and throttles, and the ad state
 * machines. The placements and throttles are read from the app's remote config (the same object
 * RemoteConfig chooses: the copy on disk when it is newer, else the one in the app), from its
 * "AdPlacements" and "AdThrottles" lists.
 *
 * Each active placement has its own preload machine; PreloadAds walks it through
 * AttemptPreloadAdState, which ends in PreloadCompletedAdState or PreloadFailedAdState. A full-screen
 * ad is ready when some placement's walk completed. Hooks share one fill machine: TriggerAdHook
 * starts AttemptFillAdState for the placement named like the hook when the machine is idle, the
 * placement is active, shown to this user and not throttled; the placement named by its Group is
 * the fallback. Throttles are stamped in the user's Dates under AdThrottle.GetThrottleDateKey().
 *
 * Rewards earned by watching ads (AppLovin's approved rewards and the watch-to-earn gift) wait until
 * RedeemPoints grants them as credits and raises OnCreditsRedeemed.
 */
using UnityEngine;
using Engine;
using System;
using System.Collections.Generic;
using ChartboostSDK;

public class AdManager : MonoBehaviour
{
	public const string WATCH_TO_EARN_PLACEMENT = "watch_to_earn";

	private static AdManager instance;
	public static AdManager Instance
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(AdManager)) as AdManager;
				if(instance == null)
				{
					instance = new GameObject("AdManager").AddComponent<AdManager>();
				}
			}
			return instance;
		}
	}

	public event Action OnMoreAppsPreloaded;
	public event Action<float> OnCreditsRedeemed;
	public event Action<string> OnSaleClicked;

	public AdmobStatusListener AdmobListener { get; private set; }
	public ChartboostStatusListener ChartboostListener { get; private set; }
	public AppLovinStatusListener AppLovinListener { get; private set; }

	public List<AdPlacement> Placements { get; private set; }
	public List<AdThrottle> Throttles { get; private set; }
	public Dictionary<string, BaseStateMachine> PreloadStateMachines { get; private set; }
	public BaseStateMachine FillStateMachine { get; private set; }

	public bool WaitingForPostBonusAd { get; set; }
	public bool LoadedLobbyOnce { get; set; }

	private double PendingRedeemCredits;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Setup();
	}

	void Setup()
	{
		AdmobListener = new GameObject("AdmobListener").AddComponent<AdmobStatusListener>();
		ChartboostListener = new GameObject("ChartboostListener").AddComponent<ChartboostStatusListener>();
		AppLovinListener = new GameObject("AppLovinListener").AddComponent<AppLovinStatusListener>();

		ChartboostListener.OnAdFilled += ChartboostListener_OnAdFilled;
		AppLovinListener.OnRewardApproved += AppLovinListener_OnRewardApproved;

		LoadPlacements();

		PreloadStateMachines = new Dictionary<string, BaseStateMachine>();
		FillStateMachine = new BaseStateMachine();
		FillStateMachine.TransitionTo(new IdleAdState());
	}

	void OnDestroy()
	{
		// A duplicate destroyed in Awake never made listeners of its own.
		if((object)ChartboostListener == null)
			return;
		ChartboostListener.OnAdFilled -= ChartboostListener_OnAdFilled;
		AppLovinListener.OnRewardApproved -= AppLovinListener_OnRewardApproved;
		if((object)instance == this)
			instance = null;
	}

	void LoadPlacements()
	{
		Placements = new List<AdPlacement>();
		Throttles = new List<AdThrottle>();

		RemoteConfig remoteConfig = new RemoteConfig();
		Dictionary<string, object> appConfigObject = remoteConfig.LoadDeserializedConfigObjectFromApp();
		Dictionary<string, object> diskConfigObject = remoteConfig.LoadDeserializedConfigObjectFromDisk();
		Dictionary<string, object> configObject = appConfigObject;
		if(diskConfigObject != null && remoteConfig.IsNewerVersionThan(diskConfigObject, appConfigObject))
		{
			configObject = diskConfigObject;
		}

		if(configObject.ContainsKey("AdPlacements"))
		{
			foreach(object obj in configObject["AdPlacements"] as List<object>)
			{
				Dictionary<string, object> placementObject = obj as Dictionary<string, object>;
				AdPlacement placement = new AdPlacement();
				placement.Name = placementObject["Name"] as string;
				placement.ShowToPayers = placementObject.ContainsKey("ShowToPayers") && Convert.ToBoolean(placementObject["ShowToPayers"]);
				placement.UseNetworkThrottle = placementObject.ContainsKey("UseNetworkThrottle") && Convert.ToBoolean(placementObject["UseNetworkThrottle"]);
				placement.IsActive = placementObject.ContainsKey("IsActive") && Convert.ToBoolean(placementObject["IsActive"]);
				placement.IsSale = placementObject.ContainsKey("IsSale") && Convert.ToBoolean(placementObject["IsSale"]);
				placement.SaleCheck = placementObject.ContainsKey("SaleCheck") ? placementObject["SaleCheck"] as string : null;
				placement.Group = placementObject.ContainsKey("Group") ? placementObject["Group"] as string : null;
				placement.Networks = new List<string>();
				if(placementObject.ContainsKey("Networks"))
				{
					foreach(object network in placementObject["Networks"] as List<object>)
					{
						placement.Networks.Add(network as string);
					}
				}
				Placements.Add(placement);
			}
		}

		if(configObject.ContainsKey("AdThrottles"))
		{
			foreach(object obj in configObject["AdThrottles"] as List<object>)
			{
				Dictionary<string, object> throttleObject = obj as Dictionary<string, object>;
				Throttles.Add(new AdThrottle
				{
					Name = throttleObject["Name"] as string,
					ThrottleTime = Convert.ToInt32(throttleObject["ThrottleTime"])
				});
			}
		}
	}

	public AdPlacement GetPlacement(string name)
	{
		return Placements.Find(p => p.Name == name);
	}

	/// <summary>
	/// Starts the preload walk of every active placement whose walk is neither running nor done.
	/// </summary>
	public void PreloadAds()
	{
		foreach(AdPlacement placement in Placements)
		{
			if(!placement.IsActive)
				continue;

			BaseStateMachine machine;
			if(!PreloadStateMachines.TryGetValue(placement.Name, out machine))
			{
				machine = new BaseStateMachine();
				PreloadStateMachines[placement.Name] = machine;
			}
			if(machine.CurrentState is PreloadAdState || machine.CurrentState is PreloadCompletedAdState)
				continue;

			machine.TransitionTo(new AttemptPreloadAdState(placement, 0));
		}
	}

	public bool HasFullScreenAdReady
	{
		get
		{
			foreach(BaseStateMachine machine in PreloadStateMachines.Values)
			{
				if(machine.CurrentState is PreloadCompletedAdState)
					return true;
			}
			return false;
		}
	}

	public void TriggerAdHook(string hook)
	{
		AdPlacement placement = GetPlacement(hook);
		if(placement == null || !CanShow(placement))
			return;

		if(placement.IsSale && !SaleCheckPasses(placement))
			return;

		StartFill(placement);
	}

	public void TriggerMoreGamesHook(string placementName)
	{
		AdPlacement placement = GetPlacement(placementName);
		LogEvent("moreGamesClick", placementName);
		if(placement == null || !placement.IsActive)
			return;

		StartFill(placement);
	}

	public bool DoesMoreGamesExist()
	{
		return Util.HasChartboost() && Chartboost.hasInterstitial(CBLocation.Pause);
	}

	void StartFill(AdPlacement placement)
	{
		if(!(FillStateMachine.CurrentState is IdleAdState))
			return;

		StatsManager.Instance.LogEvent("adPlacementTriggered", new Dictionary<string, object>{
			{"placement", placement.Name},
		});
		AdPlacement fallback = string.IsNullOrEmpty(placement.Group) ? null : GetPlacement(placement.Group);
		if(fallback != null && (fallback == placement || !CanShow(fallback)))
			fallback = null;
		FillStateMachine.TransitionTo(new AttemptFillAdState(placement, fallback, 0));
	}

	bool CanShow(AdPlacement placement)
	{
		if(!placement.IsActive)
			return false;
		if(!placement.ShowToPayers && UserManager.Instance.User.Stats.PayerStatus)
			return false;
		return !IsThrottled(placement.Name) && !IsThrottled(placement.Group);
	}

	bool SaleCheckPasses(AdPlacement placement)
	{
		Sale sale = SaleManager.Instance.ActiveSale;
		return sale != null && (string.IsNullOrEmpty(placement.SaleCheck) || sale.Key == placement.SaleCheck);
	}

	/// <summary>
	/// A throttle holds while fewer than its ThrottleTime seconds have passed since it was stamped.
	/// A name without a throttle is never throttled.
	/// </summary>
	public bool IsThrottled(string name)
	{
		AdThrottle throttle = Throttles.Find(t => t.Name == name);
		if(throttle == null)
			return false;

		DateTime? stamped = UserManager.Instance.User.GetDate(throttle.GetThrottleDateKey());
		return stamped.HasValue && (DateTime.UtcNow - stamped.Value).TotalSeconds < throttle.ThrottleTime;
	}

	/// <summary>
	/// Stamps the throttles of the placement, of its group and, when the placement uses network
	/// throttles, of the network at the given index.
	/// </summary>
	public void UpdateThrottles(AdPlacement placement, int index)
	{
		StampThrottle(placement.Name);
		StampThrottle(placement.Group);
		if(placement.UseNetworkThrottle && index < placement.Networks.Count)
			StampThrottle(placement.Networks[index]);
	}

	void StampThrottle(string name)
	{
		AdThrottle throttle = Throttles.Find(t => t.Name == name);
		if(throttle != null)
			UserManager.Instance.User.SetDate(throttle.GetThrottleDateKey(), DateTime.UtcNow);
	}

	public bool EligableForWatchToEarn()
	{
		AdPlacement placement = GetPlacement(WATCH_TO_EARN_PLACEMENT);
		return placement != null && CanShow(placement);
	}

	/// <summary>
	/// Shows the full-screen ad that is ready and books the watch-to-earn gift for redemption.
	/// </summary>
	public void ShowWatchToEarn(string source)
	{
		AdPlacement placement = GetPlacement(WATCH_TO_EARN_PLACEMENT);
		if(placement == null || !HasFullScreenAdReady)
			return;

		LogEvent("watchToEarnAdShow", source);
		UpdateThrottles(placement, placement.Networks.Count);

		if(Util.HasChartboost() && Chartboost.hasInterstitial(CBLocation.Default))
			Chartboost.showInterstitial(CBLocation.Default);
		else
			AdmobListener.Show();

		// The ad that was ready is used up, so every finished walk starts again.
		foreach(BaseStateMachine machine in PreloadStateMachines.Values)
		{
			if(machine.CurrentState is PreloadCompletedAdState)
				machine.TransitionTo(new IdleAdState());
		}
		PreloadAds();

		PendingRedeemCredits += UserManager.Instance.User.LastBundleConfig.GetGift("WatchToEarn").Count;
		RedeemPoints();
	}

	public void RedeemPoints()
	{
		if(PendingRedeemCredits <= 0)
			return;

		double credits = PendingRedeemCredits;
		PendingRedeemCredits = 0;

		User user = UserManager.Instance.User;
		user.UpdateResource(new Resource { Name = "Credits", Count = credits });
		user.Stats.TrackInflow("ads", credits);
		UserManager.Instance.Save();

		if(OnCreditsRedeemed != null)
			OnCreditsRedeemed((float)credits);
	}

	public void LogEvent(string eventName, string source)
	{
		StatsManager.Instance.LogEvent(eventName, new Dictionary<string, object>{
			{"source", source},
		});
	}

	void AppLovinListener_OnRewardApproved(double amount)
	{
		PendingRedeemCredits += amount;
	}

	void ChartboostListener_OnAdFilled()
	{
		if(OnMoreAppsPreloaded != null && DoesMoreGamesExist())
			OnMoreAppsPreloaded();
	}
}
