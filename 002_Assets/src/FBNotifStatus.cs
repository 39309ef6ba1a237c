/// <summary>
/// Notification states numbered from one: pending, processed, canceled and error.
/// </summary>
public enum FBNotifStatus
{
    Pending = 1,
    Processed = 2,
    Canceled = 3,
    Error = 4
}
