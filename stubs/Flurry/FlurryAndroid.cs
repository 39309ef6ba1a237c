/*
 * Stand-in for the Flurry analytics Android plug-in. There is no analytics service here: sessions
 * and events are accepted and recorded nowhere.
 */
using System.Collections.Generic;

public static class FlurryAndroid
{
	public static void setContinueSessionMillis(long milliseconds)
	{
	}

	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool enableTestAds)
	{
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
	}

	public static void endTimedEvent(string eventName)
	{
	}
}
