/// <summary>
/// Generic metric configuration
/// </summary>
public class MetricConfig
{
}
