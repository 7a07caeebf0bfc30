namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Creates command out of a <see cref=" System.Action"/> delegate.
    /// </summary>
    public class CodeEditorDelegateCommand : CodeEditorCommandBase
    {
        private readonly Action<RadCodeEditor, object> commandAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeEditorDelegateCommand"/> class.
        /// </summary>
        /// <param name="commandAction">The action that will be invoked by this command.</param>
        /// <param name="editor">The Code Editor that owns this command.</param>
        public CodeEditorDelegateCommand(Action<RadCodeEditor, object> commandAction, RadCodeEditor editor)
            : base(editor)
        {
            // The base constructor has already run by the time this check fails, so the editor is
            // stored before the exception.
            if (commandAction == null)
            {
                throw new ArgumentNullException("commandAction");
            }

            this.commandAction = commandAction;
        }

        /// <summary>
        /// Determines whether this command can execute.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            // Always true, so these commands run regardless of the parameter or the editor state.
            return true;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void ExecuteOverride(object parameter)
        {
            // The parameter is passed on unchanged; all the actions shown here ignore it.
            this.commandAction(this.AssociatedCodeEditor, parameter);
        }
    }
}
