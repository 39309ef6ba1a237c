/*
 * Stand-in for the Google Mobile Ads InterstitialAd. It runs through the project's client and
 * listener interfaces (GoogleMobileAds.Common) with a client that never fills: each LoadAd is
 * answered on a later frame by AdFailedToLoad, as the network would report it, so handlers
 * attached right after LoadAd still hear it.
 */
using System;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd : IAdListener
	{
		private readonly IGoogleMobileAdsInterstitialClient client;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdClosed;

		public InterstitialAd(string adUnitId)
		{
			client = new NoFillInterstitialClient(this);
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request)
		{
			client.LoadAd(request);
		}

		public bool IsLoaded()
		{
			return client.IsLoaded();
		}

		public void Show()
		{
			client.ShowInterstitial();
		}

		public void Destroy()
		{
			client.DestroyInterstitial();
		}

		void IAdListener.FireAdLoaded()
		{
			if (AdLoaded != null)
			{
				AdLoaded(this, EventArgs.Empty);
			}
		}

		void IAdListener.FireAdFailedToLoad(string message)
		{
			if (AdFailedToLoad != null)
			{
				AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = message });
			}
		}

		void IAdListener.FireAdOpened()
		{
		}

		void IAdListener.FireAdClosing()
		{
		}

		void IAdListener.FireAdClosed()
		{
			if (AdClosed != null)
			{
				AdClosed(this, EventArgs.Empty);
			}
		}

		void IAdListener.FireAdLeftApplication()
		{
		}
	}
}
