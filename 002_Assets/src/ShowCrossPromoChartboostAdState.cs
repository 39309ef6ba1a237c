/*
 * Cross-promotion step of the ad fallback chain, using the Chartboost interstitial cached at the
 * Pause location. Entering subscribes to the shared Chartboost listener and then checks the cache.
 * A cached ad is shown and reported filled; otherwise caching starts and the step reports failure,
 * so the next network is tried. ExitState removes both subscriptions.
 */
using UnityEngine;
using Engine;

public class ShowCrossPromoChartboostAdState : ShowAdState
{
	public ShowCrossPromoChartboostAdState(AdPlacement placement, AdPlacement fallback, int index) : base(placement, fallback, index){
		// Must match the network string used in a placement's Networks list.
		NetworkName = "chartboostxpromo";
	}

	public override void EnterState ()
	{
		base.EnterState();
		AdManager.Instance.ChartboostListener.OnAdFilled += ChartboostListener_OnAdFilled;
		AdManager.Instance.ChartboostListener.OnAdFillFailed += ChartboostListener_OnAdFillFailed;
		RequestChartboostAd();
	}

	public void RequestChartboostAd()
	{
		Debug.Log("Requesting chartboost cache android");
		if(ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Pause))
		{
			Debug.Log("Already filled");
			ChartboostListener_OnAdFilled();
		}
		else
		{
			Debug.Log("Caching");
			ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Pause);
			// Failure is reported without waiting for the cache request to finish; the ad being
			// cached now can be found by the hasInterstitial check on a later pass.
			AdFillFailed();
		}
	}


	public void ShowChartboostAd()
	{	
		Debug.Log("Requesting chartboost show");
		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Pause);
	}

	
	public override void ExitState ()
	{
		AdManager.Instance.ChartboostListener.OnAdFilled -= ChartboostListener_OnAdFilled;
		AdManager.Instance.ChartboostListener.OnAdFillFailed -= ChartboostListener_OnAdFillFailed;
	}

	void ChartboostListener_OnAdFillFailed ()
	{
		AdFillFailed();
	}

	void ChartboostListener_OnAdFilled ()
	{
		ShowChartboostAd();
		AdFilled();
		// After showing, a different location, TurnComplete, is cached ahead of time.
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.TurnComplete);
	}	
}
