/*
 * Defines a credit package that also carries button order, display amounts, win points and an
 * experiment variant. Its Grant adds VIP and win points before the usual credit grant.
 */
using Engine;

/// <summary>
/// A non-Vip grant of credits
/// </summary>
public class LegacyPurchasePackage : CreditPackage
{
    /// <summary>
    /// Credits are the amount truncated to int, so 1250.7 becomes 1250, and cost becomes Price.
    /// </summary>
    public LegacyPurchasePackage(string product, float baseAmount, float amount, float percentage, float cost, int bIndex, double wp, int experiment = 0)
        : base(product, cost, (int)amount)
    {
        ButtonIndex = bIndex;
        Amount = amount;
        BaseAmount = baseAmount;
        WinPoints = wp;
        Percentage = percentage;
        ExperimentVariant = experiment;
    }

    public int ButtonIndex { get; set; }
    public float Amount { get; set; }
    public float BaseAmount { get; set; }
    public float Percentage { get; set; }
    public double WinPoints { get; set; }
    public int ExperimentVariant { get; set; }

    /// <summary>
    /// Grant base amount, plus VIP-based points and bonus.
    /// </summary>
    public override void Grant()
    {
        var user = UserManager.Instance.User;
        var vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        if (UserManager.Instance.GetExperiment("VIP") != 0 && vipConfig != null)
        {
            // GetPointsEarned treats Price as cents: 499 rounds to 5 dollars, which at 10 points
            // per dollar gives 50 points.
            double points = vipConfig.GetPointsEarned(Price);
            
            UnityEngine.Debug.Log("Granting " + points + " for price " + Price);
            user.AddVIPPoints(points, "purchase");
        }

        user.GrantWinPoints(WinPoints);

        // Runs last because it saves the user, so the VIP and win points added above are part of
        // that save.
        base.Grant();
    }
}
