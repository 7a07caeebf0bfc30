/*
 * Writes messages with a category and a priority, and tells whether verbose logging is enabled.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    public interface ILogger
    {
        bool IsVerboseLoggingEnabled
        {
            get;
        }

        void Log(string message, Category category, Priority priority);
    }
}
