/*
 * VIP standing of a user, kept in the user's resources: "VIPPoints" holds the points earned (the
 * same resource the level-up grant adds to) and "LastSeenVIPTier" the tier the user was last shown.
 * A user's tier is the highest tier of the VIP config whose point requirement the points meet.
 */
using System;
using Engine;

public static class VIPUserEx
{
	public static int CalculateVIPTier(this User user, VIPTier[] tiers = null)
	{
		if (tiers == null)
			tiers = PlatformConstants.GetConfig<VIPConfig>().Tiers;

		double points = user.GetVIPPoints();
		int tier = 0;
		for (int i = 0; i < tiers.Length; i++)
		{
			if (points >= tiers[i].PointRequirement)
				tier = i;
		}
		return tier;
	}

	public static double GetVIPPoints(this User user)
	{
		return user.GetResource("VIPPoints").Count;
	}

	public static void AddVIPPoints(this User user, double points, string source)
	{
		user.UpdateResource(new Resource { Name = "VIPPoints", Count = points });
		user.Stats.TrackVIPPointInflow(source, points);
	}

	public static int LastSeenVIPTier(this User user)
	{
		return (int)user.GetResource("LastSeenVIPTier").Count;
	}

	public static void SetLastSeenVIPTier(this User user, int tier)
	{
		user.GetResource("LastSeenVIPTier").Count = tier;
	}
}
