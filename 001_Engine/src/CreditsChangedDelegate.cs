/*
 * Callback signature for credit changes, receiving the old and the new balance.
 */
namespace Engine
{
    public delegate void CreditsChangedDelegate(double oldValue, double newValue);
}
