/// <summary>
/// Outcome of checking a purchase: real, fake or unknown.
/// </summary>
public enum PurchaseVerificationResult
{
	Real,
	Fake,
	Unknown
}
