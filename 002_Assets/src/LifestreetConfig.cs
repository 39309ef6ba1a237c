/// <summary>
/// Configuration for Lifestreet ads
/// </summary>
public class LifestreetConfig : AdConfig
{
    /// <summary>
    /// Keeps the three ad identifiers exactly as passed; nothing here checks them for null or empty
    /// values.
    /// </summary>
    public LifestreetConfig(string siteId, string slotId, string adKey)
    {
        this.SiteId = siteId;
        this.SlotId = slotId;
        this.AdKey = adKey;
    }

    public string SiteId { get; private set; }
    public string SlotId { get; private set; }
    public string AdKey { get; private set; }
}
