using System;
using System.Collections.Generic;
using Engine;

/// <summary>
/// A single VIP tier
/// </summary>
public class VIPTier
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VIPTier"/> class.
    /// </summary>
    public VIPTier()
    {

    }

    /// <summary>
    /// Name of the VIP tier
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Bonus given toward credit packages
    /// </summary>
    /// <value>The bonus percent.</value>
    public float CreditBonusPercent { get; set; }

    /// <summary>
    /// Bonus given for the daily package
    /// </summary>
    /// <value>The month bonus percent.</value>
    public float DailyBonusPercent { get; set; }

    /// <summary>
    /// Required amount of vip points to be at this tier
    /// </summary>
    /// <value>The point requirement.</value>
    public int PointRequirement { get; set; }

    /// <summary>
    /// Gets the packages.
    /// </summary>
    /// <returns>The packages.</returns>
    /// <param name="creditPackages">Credit packages.</param>
    /// <param name="pointsPerDollar">Points per dollar earned when purchasing one of these packages</param>
    public VIPPackage[] GetPackages(CreditPackage[] creditPackages, int pointsPerDollar)
    {
        var matched = new List<VIPPackage>();
        for (int i = 0; i < creditPackages.Length; i++)
        {
            var creditPackage = creditPackages[i];
            var credits = (int)Math.Round(creditPackage.Credits * (1 + this.CreditBonusPercent));
            var vipPoints = (int)Math.Round(creditPackage.Price / 100f) * pointsPerDollar;
            var key = string.Format("{0}_{1}_{2}", Name, credits, creditPackage.Price);
            matched.Add(new VIPPackage(creditPackage, credits, vipPoints, key) { BaseCredits = creditPackage.Credits });
        }

        return matched.ToArray();
    }
}
