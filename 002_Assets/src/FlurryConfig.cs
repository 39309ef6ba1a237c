/// <summary>
/// Flurry configuration
/// </summary>
public class FlurryConfig : MetricConfig
{
    /// <summary>
    /// Stores both keys as given; nothing here chooses between the key and the sandbox key.
    /// </summary>
    public FlurryConfig(string key, string sandboxKey)
    {
        this.Key = key;
        this.SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }
    public string SandboxKey { get; private set; }
}
