/*
 * Turns Log calls into EntryLogged events for subscribers. Verbose entries are dropped unless a
 * subclass overrides IsVerboseLoggingEnabled to return true.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    using System;

    public class Logger : ILogger
    {
        public event EventHandler<LogEntryEventArgs> EntryLogged;

        public virtual bool IsVerboseLoggingEnabled
        {
            get { return false; }
        }

        public void Log(string message, Category category, Priority priority)
        {
            // Every non-Verbose category passes. Verbose passes only when verbose logging is
            // enabled.
            if (category != Category.Verbose || this.IsVerboseLoggingEnabled)
            {
                this.RaiseLoggedEvent(message, category, priority);
            }
        }

        private void RaiseLoggedEvent(string message, Category category, Priority priority)
        {
            var eventArgs = new LogEntryEventArgs(message, category, priority);
            // With no subscribers, the entry simply goes nowhere.
            if (this.EntryLogged != null)
            {
                this.EntryLogged(this, eventArgs);
            }
        }
    }
}
