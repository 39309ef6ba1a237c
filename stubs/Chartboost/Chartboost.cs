/*
 * Stand-in for the Chartboost SDK (namespace ChartboostSDK): Chartboost and CBLocation. The
 * project's own CBEnums.cs supplies CBImpressionError. No interstitial is ever cached: a cache or
 * show request is answered on a later frame by didFailToLoadInterstitial with NoAdFound, as the
 * network would report it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		private readonly string name;

		private CBLocation(string name)
		{
			this.name = name;
		}

		public static readonly CBLocation Default = new CBLocation("Default");
		public static readonly CBLocation Pause = new CBLocation("Pause");
		public static readonly CBLocation TurnComplete = new CBLocation("Turn Complete");

		public override string ToString()
		{
			return name;
		}
	}

	public class Chartboost : MonoBehaviour
	{
		private static Chartboost instance;

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			ReportNoAd(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			ReportNoAd(location);
		}

		private static void ReportNoAd(CBLocation location)
		{
			if (instance == null)
			{
				GameObject host = new GameObject("Chartboost");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<Chartboost>();
			}
			instance.StartCoroutine(FailOnNextFrame(location));
		}

		private static IEnumerator FailOnNextFrame(CBLocation location)
		{
			yield return null;
			if (didFailToLoadInterstitial != null)
			{
				didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			}
		}
	}
}
