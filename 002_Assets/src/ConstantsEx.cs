/*
 * Extension method that returns a new list of the packages whose ExperimentVariant equals variant,
 * sorted by ButtonIndex ascending.
 */
using System.Collections.Generic;

public static class ConstantsEx
{
	public static List<LegacyPurchasePackage> GetPackagesWithExperimentVariant(this List<LegacyPurchasePackage> allPackages, int variant)
	{
		List<LegacyPurchasePackage> list = allPackages.FindAll(p => { return p.ExperimentVariant == variant; });
		list.Sort((a, b) => { return a.ButtonIndex.CompareTo(b.ButtonIndex); });
		return list;
	}
}
