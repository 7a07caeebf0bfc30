/*
 * Convenience methods that map each kind of log call to a fixed category and priority and forward
 * it to ILogger.Log. The format overloads build the message with string.Format first. The
 * exception overloads log the exception's ToString, so the stack trace and inner exceptions are
 * included.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    using System;

    public static class LoggerExtensions
    {
        public static void LogDebug(this ILogger logger, string message)
        {
            logger.Log(message, Category.Debug, Priority.Low);
        }

        public static void LogDebug(this ILogger logger, string format, params object[] values)
        {
            // string.Format uses the current culture and throws FormatException when a placeholder
            // index has no matching value.
            var message = string.Format(format, values);
            LogDebug(logger, message);
        }

        public static void LogDebug(this ILogger logger, Exception exception)
        {
            LogDebug(logger, exception.ToString());
        }

        public static void LogMessage(this ILogger logger, string message)
        {
            logger.Log(message, Category.Info, Priority.Medium);
        }

        public static void LogMessage(this ILogger logger, string format, params object[] values)
        {
            var message = string.Format(format, values);
            LogMessage(logger, message);
        }

        public static void LogWarning(this ILogger logger, string message)
        {
            logger.Log(message, Category.Warn, Priority.Medium);
        }

        public static void LogWarning(this ILogger logger, string format, params object[] values)
        {
            var message = string.Format(format, values);
            LogWarning(logger, message);
        }

        public static void LogException(this ILogger logger, string message)
        {
            // Apart from LogHighPriority, which uses the Info category, this is the only mapping
            // with High priority.
            logger.Log(message, Category.Exception, Priority.High);
        }

        public static void LogException(this ILogger logger, string format, params object[] values)
        {
            var message = string.Format(format, values);
            LogException(logger, message);
        }

        public static void LogException(this ILogger logger, Exception exception)
        {
            LogException(logger, exception.ToString());
        }

        public static void LogSilently(this ILogger logger, Exception exception)
        {
            LogSilently(logger, exception.ToString());
        }

        public static void LogSilently(this ILogger logger, string message)
        {
            // Silent entries still raise EntryLogged. LogToOutputController skips them, while a
            // controller that keeps the default ShouldLog still writes them.
            logger.Log(message, Category.Silent, Priority.None);
        }

        public static void LogVerbose(this ILogger logger, Exception exception)
        {
            LogVerbose(logger, exception.ToString());
        }

        public static void LogVerbose(this ILogger logger, string message)
        {
            // Logger drops Verbose entries unless IsVerboseLoggingEnabled is true, so this call
            // may produce no event.
            logger.Log(message, Category.Verbose, Priority.None);
        }

        public static void LogHighPriority(this ILogger logger, string message)
        {
            logger.Log(message, Category.Info, Priority.High);
        }
    }
}
