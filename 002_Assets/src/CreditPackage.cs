using System.Collections.Generic;

/// <summary>
/// A purchase package containing credits
/// </summary>
public class CreditPackage : PurchasePackage
{
    /// <summary>
    /// Amount of credits to grant
    /// </summary>
    public int Credits { get; set; }

    /// <summary>
    /// Create a credit package
    /// </summary>
    /// <param name="id">package id</param>
    /// <param name="price">package price</param>
    /// <param name="credits">credits to grant</param>
    public CreditPackage(string id, float price, int credits)
        : base(id, price)
    {
        Consumable = true;
        Credits = credits;
    }

    /// <summary>
    /// Grant credits to the current user for this package
    /// </summary>
    public override void Grant()
    {
        UserManager.Instance.User.Credits += Credits;
        UserManager.Instance.User.GetResource("TotalSpend").Count += Price;
        UserManager.Instance.Save(true);
    }

    /// <summary>
    /// Log a successful credit purchase
    /// </summary>
    /// <param name="source">purchase source</param>
    public override void LogSuccess(string source)
    {
        StatsManager.Instance.TrackPurchase(Credits, Price, source);

        StatsManager.Instance.LogEvent("buyPagePurchaseSuccess", new Dictionary<string, object>(){ 
            { "packageID", Id }, 
            { "credits", Credits.ToString() }, 
            { "price", Price.ToString() }, 
            { "source", source }, 
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        }, false, 0L, false);

        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "purchase", Credits);
    }

    public override int Quantity
    {
        get { return Credits; }
    }
}
