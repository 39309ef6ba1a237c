/// <summary>
/// Applovin configuration
/// </summary>
public class ApplovinConfig : AdConfig
{
}
