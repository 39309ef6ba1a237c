/// <summary>
/// Configuration for Bugsnag Metrics Service
/// </summary>
public class BugsnagConfig : MetricConfig
{
    /// <summary>
    /// Only the key and notify level come from the caller, and the level defaults to Error. SSL and
    /// auto-notify are on, and environment and platform are fixed to "production" and "android".
    /// </summary>
    public BugsnagConfig(string key, Bugsnag.LogSeverity notifyLevel = Bugsnag.LogSeverity.Error)
    {
        this.Key = key;
        this.UseSSL = true;
        this.AutoNotify = true;
        this.NotifyLevel = notifyLevel;
        this.Environment = "production";
        this.Platform = "android";
    }

    public string Key { get; private set; }
    public string Environment { get; private set; }
    public string Platform { get; private set; }
    public bool UseSSL { get; private set; }
    public bool AutoNotify { get; private set; }
    public Bugsnag.LogSeverity NotifyLevel { get; private set; }

}
