/// <summary>
/// Configuration for Google Payments using InAppBilling plugin
/// </summary>
public class GooglePaymentConfig : PaymentConfig
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GooglePaymentConfig"/> class.
    /// </summary>
    /// <param name="storeKey">Store key, must not be null.</param>
    public GooglePaymentConfig(string storeKey)
    {
        this.StoreKey = storeKey;
    }

    /// <summary>
    /// Gets the store key for google play.
    /// </summary>
    /// <value>The store key.</value>
    public string StoreKey { get; private set; }
}
