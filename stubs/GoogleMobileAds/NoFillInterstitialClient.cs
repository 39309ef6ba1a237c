/*
 * Stand-in for the platform side of a Google Mobile Ads interstitial: an ad network with no ads.
 * A load request is answered on the next frame with a failure to the listener, unless the ad was
 * destroyed first. Nothing is ever loaded, so there is nothing to show.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
	internal class NoFillInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		private readonly IAdListener listener;
		private bool destroyed;

		public NoFillInterstitialClient(IAdListener listener)
		{
			this.listener = listener;
		}

		public void CreateInterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			GoogleMobileAdsCallbacks.NextFrame(() =>
			{
				if (!destroyed)
				{
					listener.FireAdFailedToLoad("No fill");
				}
			});
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void ShowInterstitial()
		{
		}

		public void DestroyInterstitial()
		{
			destroyed = true;
		}
	}

	/// <summary>
	/// Delivers network answers on the frame loop, the way the SDK hands them back on the main
	/// thread after the request has gone out.
	/// </summary>
	internal class GoogleMobileAdsCallbacks : MonoBehaviour
	{
		private static GoogleMobileAdsCallbacks instance;

		public static void NextFrame(Action answer)
		{
			if (instance == null)
			{
				GameObject host = new GameObject("GoogleMobileAdsCallbacks");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<GoogleMobileAdsCallbacks>();
			}
			instance.StartCoroutine(Deliver(answer));
		}

		private static IEnumerator Deliver(Action answer)
		{
			yield return null;
			answer();
		}
	}
}
