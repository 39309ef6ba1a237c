/*
 * Stand-in for the Amazon in-app purchasing receipt. The store here answers unpaid and issues no
 * receipts; a receipt names the product (sku) it is for.
 */
public class AmazonReceipt
{
	public AmazonReceipt(string sku)
	{
		this.sku = sku;
	}

	public string sku { get; private set; }
}
