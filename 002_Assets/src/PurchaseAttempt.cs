using UnityEngine;

/// <summary>
/// A record of a purchase attempt.
/// </summary>
public class PurchaseAttempt
{
    /// <summary>
    /// Purchase states
    /// </summary>
    public enum PurchaseState
    {
        Processing,
        Error,
        Complete
    }

    /// <summary>
    /// Gets the package the user is buying
    /// </summary>
    /// <value>The package.</value>
    public PurchasePackage Package { get; set; }

    /// <summary>
    /// Gets the state of the purchase attempt.
    /// </summary>
    /// <value>The state of the purchase.</value>
    public PurchaseState State { get; set; }

    /// <summary>
    /// Gets the source for the purchase, e.g. store, shoulder, etc.
    /// For tracking purposes.
    /// </summary>
    /// <value>The source.</value>
    public string Source { get; set; }

    /// <summary>
    /// Gets the error messages when an attempt fails.
    /// </summary>
    /// <value>The error message.</value>
    public string ErrorMessage { get; private set; }

    #region public methods

    public void TriggerComplete()
    {
        Package.Grant();
        Package.LogSuccess(Source);

        State = PurchaseState.Complete;
    }

    public void TriggerError(string message)
    {
        ErrorMessage = message;
        Debug.LogError("Purchase Attempt Failed: " + message);
        State = PurchaseState.Error;
    }

    public static PurchaseAttempt CreateFailed(string reason)
    {
        var attempt = new PurchaseAttempt();
        attempt.TriggerError(reason);

        return attempt;
    }

    #endregion
}
