/*
 * Turns caret moves made with Shift held into selection changes.
 * HandleDocumentCaretPositionChanging must run before each move so that lastCaretPosition holds
 * where the caret was. HandleDocumentCaretPositionChanged then starts or stretches the editor's
 * selection between that remembered point and the new caret. While the document is being updated,
 * both handlers clear the selection instead.
 */
using System.Windows.Input;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;


namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Handles the Keyboard selection in the <c>RadCodeEditor</c>.
    /// </summary>
    internal class KeyboardSelectionHandler
    {
        private ICodeEditorPresenter presenter;
        /// <summary>
        /// A separate instance copied from the editor's caret, so later caret moves do not move it;
        /// it is refreshed only in the Changing handler.
        /// </summary>
        private CaretPosition lastCaretPosition;

        public KeyboardSelectionHandler(ICodeEditorPresenter presenter)
        {
            this.presenter = presenter;
            this.lastCaretPosition = new CaretPosition(this.presenter.Editor.CaretPosition);
        }

        private void UpdateSelection()
        {
            if (presenter.Editor.Selection.IsEmpty)
            {
                // selection is not started -> start it now
                presenter.Editor.Selection.Select(lastCaretPosition, presenter.Editor.CaretPosition);
                return;
            }

            // Keep whichever selection end the caret was not on before this move. For example,
            // with a selection of 5..10 and the caret at 10, the start (5) stays and the end
            // follows the caret.
            CaretPosition newCaretPosition = presenter.Editor.Selection.StartPosition;

            // If the caret sat on the start, the start is the end being moved, so the old end
            // becomes the fixed end.
            if (lastCaretPosition == presenter.Editor.Selection.StartPosition)
            {
                newCaretPosition = presenter.Editor.Selection.EndPosition;
            }
           
            presenter.Editor.Selection.SetSelectionStart(newCaretPosition);
            presenter.Editor.Selection.SetSelectionEnd(presenter.Editor.CaretPosition);            
        }

        public void HandleDocumentCaretPositionChanging(bool shiftPressed)
        {
            if (presenter.Editor.Document.IsUpdateInProgress)
            {
                presenter.Editor.Selection.Clear();
                return;
            }

            this.lastCaretPosition.MoveToPosition(this.presenter.Editor.CaretPosition);
        }

        public void HandleDocumentCaretPositionChanged(bool isSelectionInProgress, bool shiftPressed)
        {
            if (presenter.Editor.Document.IsUpdateInProgress)
            {
                this.presenter.Editor.Selection.Clear();
                return;
            }

            if (isSelectionInProgress)
            {
                return;
            }

            if (shiftPressed)
            {
                // Alt together with Shift switches to rectangle mode before the selection is
                // updated.
                if (KeyboardHelper.IsAltPressed())
                {
                    presenter.Editor.Selection.Mode = TextSelectionMode.Rectangle;
                }

                this.UpdateSelection();
            }
        }
    }
}
