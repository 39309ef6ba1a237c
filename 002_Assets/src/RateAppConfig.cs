/// <summary>
/// Configuration for rating
/// </summary>
public class RateAppConfig
{
    public RateAppConfig(string url)
    {
        this.Url = url;
    }

    /// <summary>
    /// Gets the url.
    /// </summary>
    /// <value>The url.</value>
    public string Url { get; private set; }
}
