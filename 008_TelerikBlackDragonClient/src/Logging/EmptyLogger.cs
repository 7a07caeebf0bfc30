/*
 * A no-op ILogger: it reports verbose logging as off and discards every Log call.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    public class EmptyLogger : ILogger
    {
        public bool IsVerboseLoggingEnabled
        {
            get { return false; }
        }

        public void Log(string message, Category category, Priority priority)
        {
        }
    }
}
