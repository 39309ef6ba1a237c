/*
 * Stand-in for the ELAN local-notification plug-in. No notification is ever scheduled or opened
 * here, so there is never a notification id to report or clear.
 */
public static class ELANManager
{
	/// <summary>
	/// Id of the notification that opened the app; empty, as none did.
	/// </summary>
	public static string GetNotifID()
	{
		return "";
	}

	public static void ClearNotifID()
	{
	}
}
