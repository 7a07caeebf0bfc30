/*
 * Immutable event data for one log entry. It carries the message, category and priority from
 * Logger to EntryLogged subscribers, such as the log controllers, which filter on category and
 * format all three fields.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    using System;

    public class LogEntryEventArgs : EventArgs
    {
        private readonly string message;
        private readonly Category category;
        private readonly Priority priority;

        public string Message
        {
            get
            {
                return this.message;
            }
        }

        public Category Category
        {
            get
            {
                return this.category;
            }
        }

        public Priority Priority
        {
            get
            {
                return this.priority;
            }
        }

        /// <summary>
        /// The values are stored as given; a null message is not rejected.
        /// </summary>
        public LogEntryEventArgs(string message, Category category, Priority priority)
        {
            this.message = message;
            this.category = category;
            this.priority = priority;
        }
    }
}
