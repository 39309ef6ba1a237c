/// <summary>
/// Configuration for Parse Metrics Service
/// </summary>
public class ParseConfig
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ParseConfig"/> class.
    /// </summary>
    public ParseConfig(string applicationKey, string dotNetKey, string restKey)
    {
        ApplicationKey = applicationKey;
        DotNetKey = dotNetKey;
        RestKey = restKey;
    }

    public string ApplicationKey { get; set; }
    public string DotNetKey { get; set; }
    public string RestKey { get; set; }
}
