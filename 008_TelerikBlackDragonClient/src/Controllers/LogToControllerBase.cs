/*
 * Base for controllers that mirror Logger entries to some output. Setting the imported Logger
 * moves the EntryLogged subscription to the new instance. Each entry then passes ShouldLog, is
 * formatted by FormatLogString and is written by the subclass's WriteLogText.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    using System;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.Logging;

    public abstract class LogToControllerBase : IController, IDisposable
    {
        private Logger logger;

        /// <summary>
        /// The import uses the ILogger contract but is typed as the concrete Logger, because
        /// EntryLogged is declared on Logger.
        /// </summary>
        [Import(typeof(ILogger))]
        public Logger Logger
        {
            get
            {
                return this.logger;
            }
            set
            {
                // Assigning the same instance does nothing. Otherwise the old logger is
                // unsubscribed before the new one is subscribed, so this controller holds at most
                // one subscription.
                if (!object.ReferenceEquals(this.logger, value))
                {
                    this.UnsubscribeForEntryLoggedEvent();
                    this.logger = value;
                    this.SubscribeForEntryLoggedEvent();
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void WriteLogText(string logOutput);

        /// <summary>
        /// Empty hook; subclasses that own resources override it and call base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        protected virtual bool ShouldLog(LogEntryEventArgs e)
        {
            return true;
        }

        protected virtual string FormatLogString(LogEntryEventArgs e)
        {
            var timestampLog = DateTime.Now.GetTimeStamp();
            // Produces a line such as "[timestamp] Log (Info,Medium): message", using local time.
            return string.Format("[{0}] Log ({1},{2}): {3}", timestampLog, e.Category, e.Priority, e.Message);
        }

        private void SubscribeForEntryLoggedEvent()
        {
            if (this.Logger != null)
            {
                this.Logger.EntryLogged += OnEntryLogged;
            }
        }

        private void OnEntryLogged(object sender, LogEntryEventArgs e)
        {
            if (this.ShouldLog(e))
            {
                string logOutput = this.FormatLogString(e);
                this.WriteLogText(logOutput);
            }
        }

        private void UnsubscribeForEntryLoggedEvent()
        {
            if (this.Logger != null)
            {
                this.Logger.EntryLogged -= this.OnEntryLogged;
            }
        }
    }
}
