/*
 * Forwards Chartboost's static interstitial callbacks to the shared filled and failed events. Init
 * subscribes to them once. Preload reports at once when the Default location already holds an ad,
 * and otherwise asks for it to be cached.
 */
using UnityEngine;
using ChartboostSDK;
using Engine;

public class ChartboostStatusListener : AdStatusListener
{
	bool initialized = false;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);	
	} 
	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
		Init();
	}
	
	void Init()
	{
		if(!initialized)
		{
			Chartboost.didCacheInterstitial += Chartboost_didCacheInterstitial;
			Chartboost.didDisplayInterstitial += Chartboost_didDisplayInterstitial;
			Chartboost.didFailToLoadInterstitial += Chartboost_didFailToLoadInterstitial;
		}
		initialized = true;
	}

	/// <summary>
	/// Both caching and displaying an interstitial raise filled, so a show triggers a second filled
	/// event.
	/// </summary>
	void Chartboost_didDisplayInterstitial (CBLocation obj)
	{
		RaiseAdFilled();
	}

	void Chartboost_didFailToLoadInterstitial (CBLocation arg1, CBImpressionError arg2)
	{
		RaiseAdFillFailed();
	}

	void Chartboost_didCacheInterstitial (CBLocation obj)
	{
		RaiseAdFilled();
	}

	public override void Preload()
	{
		Init();
		// Only the Default location is checked and cached here, whichever location a show step
		// uses.
		if(Chartboost.hasInterstitial(CBLocation.Default))
		{
			RaiseAdFilled();
		}
		else
		{
			Chartboost.cacheInterstitial(CBLocation.Default);
		}

	}
}
