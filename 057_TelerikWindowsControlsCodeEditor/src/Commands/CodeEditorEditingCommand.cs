namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Represents a command that performs a RadCodeEditor editing modification.
    /// </summary>
    public class CodeEditorEditingCommand : CodeEditorDelegateCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeEditorEditingCommand"/> class.
        /// </summary>
        /// <param name="commandAction">The specified action of this command.</param>
        /// <param name="editor">The owner of this Command instance.</param>
        public CodeEditorEditingCommand(Action<RadCodeEditor, object> commandAction, RadCodeEditor editor)
            : base(commandAction, editor)
        {
            // Subscribing ties this command to the editor's lifetime and tells WPF to re-query
            // CanExecute whenever read-only mode changes.
            this.AssociatedCodeEditor.IsReadOnlyChanged += (sender, e) => this.OnCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether this command can execute.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            // Read-only mode is the only condition checked; the parameter is ignored.
            return !this.AssociatedCodeEditor.IsReadOnly;
        }
    }
}
