/// <summary>
/// App ID and signature are saved here for ad integration.
/// </summary>
public class ChartboostConfig : AdConfig
{
    public ChartboostConfig(string id, string signature)
    {
        this.Id = id;
        this.Signature = signature;
    }

    public string Id { get; private set; }
    public string Signature { get; private set; }
}
