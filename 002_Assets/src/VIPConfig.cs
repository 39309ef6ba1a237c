using System;
using Engine;

/// <summary>
/// A configuration for VIP packages/ grandfathering.
/// </summary>
public class VIPConfig
{

    public VIPConfig()
    {

    }

    /// <summary>
    /// All of the VIP Tiers defined for this app
    /// </summary>
    /// <value>The tiers.</value>
    public VIPTier[] Tiers { get; set; }

    /// <summary>
    /// Points earned per dollar spent
    /// </summary>
    /// <value>The points per dollar.</value>
    public int PointsEarnedPerDollar { get; set; }

    /// <summary>
    /// Credits earned per dollar in early purchases
    /// </summary>
    /// <value>The grandfather credits per dollar.</value>
    public float GrandFatherCreditsPerDollar { get; set; }

    /// <summary>
    /// Configure the VIP points earned per purchase price
    /// </summary>
    /// <returns>The points earned.</returns>
    /// <param name="price">Price of the purchase, IN CENTS</param>
    public int GetPointsEarned(float price)
    {
        return PointsEarnedPerDollar * (int)Math.Round(price / 100f);
    }
}
