/// <summary>
/// Configuration for AdMob, mostly the placement id
/// </summary>
public class AdMobConfig : AdConfig
{
    public AdMobConfig(string placement)
    {
        this.PlacementId = placement;
    }

    public string PlacementId { get; private set; }
}
