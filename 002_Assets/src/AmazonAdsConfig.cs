/// <summary>
/// Amazon Ads configuration
/// </summary>
public class AmazonAdsConfig : AdConfig
{
    public AmazonAdsConfig(string key)
    {
        this.Key = key;
    }

    public string Key
    {
        get;
        private set;
    }
}
