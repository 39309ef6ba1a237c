/// <summary>
/// Base class for purchase packages
/// </summary>
public abstract class PurchasePackage
{
    /// <summary>
    /// Unique package id
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Price of the package
    /// </summary>
    public float Price { get; set; }

    /// <summary>
    /// Determines if the purchase is consumable or not
    /// </summary>
    public bool Consumable { get; protected set; }

    public abstract int Quantity { get; }

    /// <summary>
    /// Create a purchase package.
    /// </summary>
    /// <param name="id">package id</param>
    /// <param name="price">package price</param>
    public PurchasePackage(string id, float price)
    {
        Id = id;
        Price = price;
    }

    /// <summary>
    /// Grant the purchased items to the user
    /// </summary>
    public abstract void Grant();

    /// <summary>
    /// Log a successful purchase.
    /// </summary>
    /// <param name="source">purchase source</param>
    public abstract void LogSuccess(string source);
}
