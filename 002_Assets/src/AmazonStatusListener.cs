/*
 * Forwards Amazon ad results from the static EasyAmazonAdsManager events to the shared filled and
 * failed events. Banner and interstitial results map to the same two events. Preload is not
 * overridden and so does nothing.
 */
using UnityEngine;

public class AmazonStatusListener : AdStatusListener
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);	
	} 
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		// Subscriptions are made once in Start and kept for the object's lifetime, which
		// DontDestroyOnLoad extends across scene loads.
		EasyAmazonAdsManager.onInterstitialFailedToLoad += HandleonInterstitialFailedToLoad;
		EasyAmazonAdsManager.onInterstitialLoaded += HandleonInterstitialLoaded;
		EasyAmazonAdsManager.onBannerFailedToLoad += HandleonBannerFailedToLoad;
		EasyAmazonAdsManager.onBannerLoaded += HandleonBannerLoaded;
	}

	/// <summary>
	/// A banner load also reports filled to whichever state is listening.
	/// </summary>
	void HandleonBannerLoaded (AmazonAdProperties adProperties)
	{
		RaiseAdFilled();
	}

	void HandleonBannerFailedToLoad (string error, string code)
	{
		RaiseAdFillFailed();
	}

	void HandleonInterstitialLoaded (AmazonAdProperties adProperties)
	{
		RaiseAdFilled();
	}

	void HandleonInterstitialFailedToLoad (string error, string code)
	{
		RaiseAdFillFailed();
	}
}
