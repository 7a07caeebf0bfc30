/*
 * Sends each log message to every wrapped logger, in the order the sequence enumerates them.
 * Verbose logging is reported as enabled if any wrapped logger enables it.
 */
using System.Collections.Generic;
using System.Linq;

using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Build
{
    public class CompositeLogger : ILogger
    {
        private readonly IEnumerable<ILogger> loggers;

        public CompositeLogger(params ILogger[] loggers)
            : this(loggers.AsEnumerable())
        { }

        public CompositeLogger(IEnumerable<ILogger> loggers)
        {
            this.loggers = loggers;
            // The flag is computed once, here, so later changes to a wrapped logger's setting are
            // not seen. With no loggers, Any returns false.
            this.IsVerboseLoggingEnabled = this.loggers.Any(logger => logger.IsVerboseLoggingEnabled);
        }

        public bool IsVerboseLoggingEnabled { get; private set; }

        public void Log(string message, Category category, Priority priority)
        {
            this.loggers.ForEach(logger => logger.Log(message, category, priority));
        }
    }
}
