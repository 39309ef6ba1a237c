/*
 * Stand-in for the Adjust attribution SDK. There is no tracking service here: events and revenue
 * are accepted and recorded nowhere.
 */
using System.Collections.Generic;

public static class Adjust
{
	public static void trackEvent(string eventToken, Dictionary<string, string> parameters = null)
	{
	}

	public static void trackRevenue(double amountInCents, string eventToken = null, Dictionary<string, string> parameters = null)
	{
	}
}
