using System.Runtime.CompilerServices;
/// <summary>
/// Configuration for Adjust Metrics Service
/// </summary>
public class AdjustConfig : MetricConfig
{
    public AdjustConfig(string token)
    {
        this.Token = token;
    }

    public string Token { get; private set; }
}
