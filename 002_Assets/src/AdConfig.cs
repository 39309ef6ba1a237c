/// <summary>
/// Generic ad configuration.
/// </summary>
public class AdConfig
{
}
