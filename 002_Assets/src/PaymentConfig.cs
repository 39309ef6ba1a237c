/// <summary>
/// Generic configuration for payment architectures
/// </summary>
public class PaymentConfig
{
}
