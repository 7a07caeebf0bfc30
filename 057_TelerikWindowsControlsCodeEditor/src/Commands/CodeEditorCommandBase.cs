namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Provides the base class for all Code Editor commands.
    /// </summary>
    public abstract class CodeEditorCommandBase : ICommand
    {
        private readonly RadCodeEditor associatedCodeEditor;

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        
        /// <summary>
        /// Gets the Code Editor that this command is associated with.
        /// </summary>
        public RadCodeEditor AssociatedCodeEditor
        {
            get { return this.associatedCodeEditor; }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeEditorCommandBase"/> class.
        /// </summary>
        /// <param name="editor">The Code Editor that this command will be associated with.</param>
        public CodeEditorCommandBase(RadCodeEditor editor)
        {
            this.associatedCodeEditor = editor;
            // Runs in the base constructor before any handler can subscribe, so here the event has
            // no listeners.
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether this command can execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // WPF calls this to enable or disable bound inputs; derived classes decide through
            // CanExecuteOverride.
            return this.CanExecuteOverride(parameter);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        public void Execute(object parameter)
        {
            // Any exception from the executing handlers, the command itself or the executed
            // handlers is caught and sent to the failure event, not rethrown.
            try
            {
                CommandExecutingEventArgs executing = new CommandExecutingEventArgs(this, parameter);
                this.associatedCodeEditor.OnCommandExecuting(executing);

                // A cancelled command skips both execution and the executed notification.
                if (executing.Canceled)
                {
                    return;
                }

                this.ExecuteOverride(parameter);

                // Raised only when ExecuteOverride returned normally.
                this.associatedCodeEditor.OnCommandExecuted(new CommandExecutedEventArgs(this, parameter));
            }
            catch (Exception ex)
            {
                CommandErrorEventArgs exceptionEventArgs = new CommandErrorEventArgs(ex);
                this.associatedCodeEditor.OnCommandError(exceptionEventArgs);
            }
        }

        protected abstract bool CanExecuteOverride(object parameter);

        protected abstract void ExecuteOverride(object parameter);

        protected virtual void OnCanExecuteChanged()
        {
            // The event is copied nowhere, so a handler removed on another thread between check
            // and invoke could leave it null.
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
