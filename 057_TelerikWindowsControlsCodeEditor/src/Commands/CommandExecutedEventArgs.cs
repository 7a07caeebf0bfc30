namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Provides event information for the <c>RadCodeEditor.CommandExecuted</c> event.
    /// </summary>
    public class CommandExecutedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the command that has been executed.
        /// </summary>
        public CodeEditorCommandBase Command { get; private set; }

        /// <summary>
        /// Gets the command parameter.
        /// </summary>
        public object CommandParameter { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandExecutedEventArgs"/> class.
        /// </summary>
        /// <param name="command">The Command that is executed.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public CommandExecutedEventArgs(CodeEditorCommandBase command, object commandParameter)
        {
            // A null command is rejected so handlers of the executed event can always inspect the
            // command.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.Command = command;
            // The parameter may be null; the one-argument constructor passes null for commands
            // that take no parameter.
            this.CommandParameter = commandParameter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandExecutedEventArgs"/> class.
        /// </summary>
        /// <param name="command">The Command that is executed.</param>
        public CommandExecutedEventArgs(CodeEditorCommandBase command)
            : this(command, null)
        {
        }
    }
}
