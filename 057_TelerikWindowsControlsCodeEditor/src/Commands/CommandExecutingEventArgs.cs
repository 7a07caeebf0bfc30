namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Provides event information for the <c>RadCodeEditor.CommandExecuting</c> event.
    /// </summary>
    public class CommandExecutingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating whether the execution of the command was canceled.
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Gets the command that is executing.
        /// </summary>
        public CodeEditorCommandBase Command { get; private set; }

        /// <summary>
        /// Gets the command parameter.
        /// </summary>
        public object CommandParameter { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandExecutingEventArgs"/> class.
        /// </summary>
        /// <param name="command">The Command that is executed.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public CommandExecutingEventArgs(CodeEditorCommandBase command, object commandParameter)
        {
            // A null command is rejected so handlers of the executing event can always inspect the
            // command.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.Command = command;
            // The parameter is kept as passed, including null, so handlers see exactly what
            // Execute received.
            this.CommandParameter = commandParameter;
        }

        /// <summary>
        /// Cancels the execution of the command.
        /// </summary>
        public void Cancel()
        {
            // Once set, Canceled can never be reset; the base command checks it after raising the
            // event and skips execution.
            this.Canceled = true;
        }
    }
}
