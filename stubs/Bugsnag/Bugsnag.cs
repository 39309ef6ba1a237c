/*
 * Stand-in for the Bugsnag error-reporting plug-in: only its LogSeverity levels, which the
 * project's BugsnagConfig names. Nothing is reported anywhere.
 */
public static class Bugsnag
{
	public enum LogSeverity
	{
		Error
	}
}
