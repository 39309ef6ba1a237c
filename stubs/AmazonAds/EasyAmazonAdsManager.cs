/*
 * Stand-in for the Amazon Mobile Ads plug-in's manager events and ad properties. The scripts only
 * listen; nothing here asks the network for an ad, and no ad ever fills, so no event is raised.
 */
using System;

public class AmazonAdProperties
{
}

public static class EasyAmazonAdsManager
{
	public static event Action<AmazonAdProperties> onBannerLoaded;
	public static event Action<string, string> onBannerFailedToLoad;
	public static event Action<AmazonAdProperties> onInterstitialLoaded;
	public static event Action<string, string> onInterstitialFailedToLoad;
}
