/// <summary>
/// Amplitude configuration
/// </summary>
public class AmplitudeConfig
{
    /// <summary>
    /// Stores both keys unchanged; unlike FlurryConfig, this class has no MetricConfig base.
    /// </summary>
    public AmplitudeConfig(string key, string sandboxKey)
    {
        this.Key = key;
        this.SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }
    public string SandboxKey { get; private set; }
}
