using System.Runtime.CompilerServices;
/// <summary>
/// Tapjoy configuration for Ad Network access
/// </summary>
public class TapjoyConfig : AdConfig
{
    public TapjoyConfig(string id, string key)
    {
        this.Id = id;
        this.Key = key;
    }

    /// <summary>
    /// Gets the id.
    /// </summary>
    /// <value>The id.</value>
    public string Id { get; private set; }

    /// <summary>
    /// Gets the key.
    /// </summary>
    /// <value>The key.</value>
    public string Key { get; private set; }
}
