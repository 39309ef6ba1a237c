/*
 * Forwards each log message to every handler registered through LogHandlers, in the order they
 * were added; with no handler registered, Log does nothing.
 */
namespace Engine
{
    public static class Logger
    {
        public delegate void LogDelegate(string msg);
        static LogDelegate LogDelegates; // list of registered delegates

        // Registration
        public static event LogDelegate LogHandlers
        {
            add { LogDelegates += value; }
            remove { LogDelegates -= value; }
        }

        // Log
        public static void Log(string msg)
        {
            if (LogDelegates != null)
            {
                LogDelegates(msg);
            }
        }
    }

}
