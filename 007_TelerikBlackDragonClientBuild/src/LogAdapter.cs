/*
 * Adapts the client logging interface onto an MSBuild TaskLoggingHelper, so client log calls
 * appear in the build output as warnings, errors or messages.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Telerik.BlackDragon.Client.Logging;


namespace Telerik.BlackDragon.Client.Build
{
    public class LogAdapter : Logging.ILogger
    {
        private readonly TaskLoggingHelper log;

        public LogAdapter(TaskLoggingHelper log)
        {
            this.log = log;
        }

        /// <summary>
        /// Always reports verbose logging as enabled; which messages are shown is left to MSBuild's
        /// verbosity setting.
        /// </summary>
        public bool IsVerboseLoggingEnabled { get { return true; } }

        /// <summary>
        /// The Warn category becomes an MSBuild warning and Exception becomes an error. Every other
        /// category is logged as a message whose importance comes from the priority.
        /// </summary>
        public void Log(string message, global::Telerik.BlackDragon.Client.Logging.Category category, global::Telerik.BlackDragon.Client.Logging.Priority priority)
        {
            switch (category)
            {
                case global::Telerik.BlackDragon.Client.Logging.Category.Warn:
                    this.log.LogWarning(message);
                    break;
                case global::Telerik.BlackDragon.Client.Logging.Category.Exception:
                    this.log.LogError(message);
                    break;
                default:
                    this.log.LogMessage(ConvertToMessageImportance(priority), message);
                    break;
            }
        }

        /// <summary>
        /// High maps to High, Medium to Normal, and any other priority to Low, so low-priority
        /// messages appear only at more detailed MSBuild verbosity.
        /// </summary>
        private static MessageImportance ConvertToMessageImportance(Priority priority)
        {
            switch (priority)
            {
                case Priority.High: return MessageImportance.High;
                case Priority.Medium: return MessageImportance.Normal;
                default: return MessageImportance.Low;
            }
        }
    }
}
