/*
 * Wraps one AdMob interstitial. Preload loads a new ad when none is ready, and the ad's load
 * events are forwarded as the shared filled or failed events. When the ad is closed, the handlers
 * are removed and the ad is destroyed, so the next Preload starts from scratch.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using Engine;
using System;

public class AdmobStatusListener : AdStatusListener
{
	private InterstitialAd Ad;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);	
	} 

	// Use this for initialization
	void Start () {

		DontDestroyOnLoad(gameObject);
	}

	public override void Preload()
	{
		// An ad that exists but is still loading also counts as not loaded, so a new
		// InterstitialAd replaces it.
		if(Ad == null || !Ad.IsLoaded())
		{
			Load();
		}
	}

	public void Load()
	{
		if(Ad != null && Ad.IsLoaded()){
			RaiseAdFilled();
		}
		else
		{

			AdMobConfig data = PlatformConstants.GetConfig<AdMobConfig>();
			if(Ad != null)
			{
				Ad.AdLoaded -= Ad_AdLoaded;
				Ad.AdFailedToLoad -= Ad_AdFailedToLoad;
				Ad.AdClosed -= Ad_AdClosed;
				Ad.Destroy();
			}
			Ad = new InterstitialAd(data.PlacementId);

			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder().Build();

			// Load the interstitial with the request.
			Ad.LoadAd(request);

			// Handlers are attached after LoadAd is called on the same object; the load outcome
			// arrives through them.
			Ad.AdLoaded += Ad_AdLoaded;
			Ad.AdFailedToLoad += Ad_AdFailedToLoad;
			Ad.AdClosed += Ad_AdClosed;
		}
	}

	public void Show()
	{
		if(Ad != null && Ad.IsLoaded())
		{
			Ad.Show();
		}
	}

	void Ad_AdFailedToLoad (object sender, AdFailedToLoadEventArgs e)
	{
		RaiseAdFillFailed();
	}

	void Ad_AdLoaded (object sender, System.EventArgs e)
	{
		RaiseAdFilled();
	}

	void Ad_AdClosed (object sender, System.EventArgs e)
	{
		// Ad is nulled after Destroy so Show and Preload treat it as absent.
		Ad.AdLoaded -= Ad_AdLoaded;
		Ad.AdFailedToLoad -= Ad_AdFailedToLoad;
		Ad.AdClosed -= Ad_AdClosed;
		Ad.Destroy();
		Ad = null;
	}
}
