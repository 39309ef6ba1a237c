/// <summary>
/// adds vip points to user when buying a package
/// </summary>
public class VIPPackage : CreditPackage
{

    /// <summary>
    /// Takes the id and price from the given package but its credits from the credits argument, so
    /// the bonus amount replaces the base one.
    /// </summary>
    public VIPPackage(CreditPackage package, int credits, int vipPoints, string key)
        : base(package.Id, package.Price, credits)
    {
        Key = key;
        PointsEarned = vipPoints;
    }

    public string Key { get; private set; }
    public int PointsEarned { get; private set; }
    public int BaseCredits { get; set; }

    public override void Grant()
    {
        // Adds the points before base.Grant, so the save made there includes them.
        VIPUserEx.AddVIPPoints(UserManager.Instance.User, PointsEarned, "purchase");

        base.Grant();

    }
}
