namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;

    /// <summary>
    /// Represents a class that holds all available commands of Code Editor.
    /// </summary>
    public class CodeEditorCommands
    {
        private readonly RadCodeEditor associatedCodeEditor;

        /// <summary>
        /// Gets Move Caret command.
        /// </summary>
        public CodeEditorCommandBase MoveCaretCommand { get; private set; }

        /// <summary>
        /// Gets Select All command.
        /// </summary>
        public CodeEditorCommandBase SelectAllCommand { get; private set; }

        /// <summary>
        /// Gets Copy command.
        /// </summary>
        public CodeEditorCommandBase CopyCommand { get; private set; }

        /// <summary>
        /// Gets Backspace command.
        /// </summary>
        public CodeEditorCommandBase BackspaceCommand { get; private set; }

        /// <summary>
        /// Gets Delete command.
        /// </summary>
        public CodeEditorCommandBase DeleteCommand { get; private set; }

        /// <summary>
        /// Gets Delete Word To Left command.
        /// </summary>
        public CodeEditorCommandBase DeleteWordToLeftCommand { get; private set; }

        /// <summary>
        /// Gets Delete Word To Right command.
        /// </summary>
        public CodeEditorCommandBase DeleteWordToRightCommand { get; private set; }
        
        /// <summary>
        /// Gets Delete full line command.
        /// </summary>
        public CodeEditorCommandBase DeleteFullLineCommand { get; private set; }

        /// <summary>
        /// Gets Indent command.
        /// </summary>
        public CodeEditorCommandBase IndentCommand { get; private set; }

        /// <summary>
        /// Gets Unindent command.
        /// </summary>
        public CodeEditorCommandBase UnindentCommand { get; private set; }

        /// <summary>
        /// Gets Undo command.
        /// </summary>
        public CodeEditorCommandBase UndoCommand { get; private set; }

        /// <summary>
        /// Gets Redo command.
        /// </summary>
        public CodeEditorCommandBase RedoCommand { get; private set; }

        /// <summary>
        /// Gets Cut command.
        /// </summary>
        public CodeEditorCommandBase CutCommand { get; private set; }

        /// <summary>
        /// Gets Paste command.
        /// </summary>
        public CodeEditorCommandBase PasteCommand { get; private set; }
        
        /// <summary>
        /// Gets Code Completion command.
        /// </summary>
        public CodeEditorCommandBase CodeCompletionCommand { get; private set; }

        /// <summary>
        /// Gets Toggle Insert Mode command.
        /// </summary>
        public CodeEditorCommandBase ToggleInsertModeCommand { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeEditorCommands"/> class.
        /// </summary>
        /// <param name="editor">The Code Editor that is the owner of the Commands.</param>
        internal CodeEditorCommands(RadCodeEditor editor)
        {
            // Every command is bound to this editor, so a null one is rejected before any command
            // is created.
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            this.associatedCodeEditor = editor;

            this.InitializeCommands();
        }

        /// <summary>
        /// Commands built as CodeEditorEditingCommand are disabled while the editor is read-only;
        /// the CodeEditorDelegateCommand ones, including Copy and Select All, are always enabled.
        /// </summary>
        private void InitializeCommands()
        {           
            // The caret command is created with the rest of the commands, and its constructor
            // reads the editor's CaretPosition at this point.
            this.MoveCaretCommand = new MoveCaretCommand(this.associatedCodeEditor);

            this.CopyCommand = new CodeEditorDelegateCommand(
                (editor, parameter) => editor.Copy(), this.associatedCodeEditor);
            this.SelectAllCommand = new CodeEditorDelegateCommand(
                (editor, parameter) => editor.SelectAll(), this.associatedCodeEditor);

            this.BackspaceCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Backspace(), this.associatedCodeEditor);
            this.DeleteCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Delete(), this.associatedCodeEditor);
            this.DeleteWordToLeftCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.DeleteWordToLeft(), this.associatedCodeEditor);
            this.DeleteWordToRightCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.DeleteWordToRight(), this.associatedCodeEditor);
            this.DeleteFullLineCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.DeleteFullLine(), this.associatedCodeEditor);
            this.IndentCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Indent(), this.associatedCodeEditor);
            this.UnindentCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Unindent(), this.associatedCodeEditor);

            // Undo and Redo change the text, so they are editing commands and are blocked in
            // read-only mode.
            this.UndoCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Undo(), this.associatedCodeEditor);
            this.RedoCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Redo(), this.associatedCodeEditor);
            // Cut removes text, so unlike Copy it is an editing command.
            this.CutCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Cut(), this.associatedCodeEditor);
            this.PasteCommand = new CodeEditorEditingCommand(
                (editor, parameter) => editor.Paste(), this.associatedCodeEditor);
            
            // Code completion uses the delegate base, so it stays enabled while the editor is
            // read-only.
            this.CodeCompletionCommand = new CodeEditorDelegateCommand(
                (editor, parameter) => editor.CompleteCode(), this.associatedCodeEditor);

            // Toggling insert mode does not change the text, so it stays enabled in read-only
            // mode.
            this.ToggleInsertModeCommand = new CodeEditorDelegateCommand(
                (editor, parameter) => editor.ToggleInsertMode(), this.associatedCodeEditor);
        }
    }
}
