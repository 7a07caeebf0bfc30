namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Provides event information for the <c>RadCodeEditor.CommandExecutionFailed</c> event.
    /// </summary>
    public class CommandErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the caught exception.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets or sets whether the exception has been handled.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandErrorEventArgs"/> class.
        /// </summary>
        /// <param name="exception">The exception that has been caught.</param>
        public CommandErrorEventArgs(Exception exception)
        {
            // Every instance carries an exception, so handlers of the failure event can read it
            // without a null check.
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // The exception is fixed here; handlers can only change Handled, which starts as
            // false.
            this.Exception = exception;
        }
    }
}
