/*
 * Captures a RadCodeEditor's caret index, selection range, direction and mode, and whether layout
 * invalidation is suspended, in properties that only the constructor sets.
 */
using System;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class CodeEditorHistoryState
    {
        public int CaretPositionIndex { get; private set; }
        public int SelectionStartIndex { get; private set; }
        public int SelectionEndIndex { get; private set; }
        public bool IsSelectionReversed { get; private set; }
        public TextSelectionMode SelectionMode { get; private set; }
        public bool IsLayoutInvalidationSuspended { get; private set; }

        /// <summary>
        /// Every value is copied once from the editor as an int, bool or enum, so later edits or
        /// caret moves in the editor leave this snapshot unchanged.
        /// </summary>
        public CodeEditorHistoryState(RadCodeEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            this.CaretPositionIndex = editor.CaretPosition.Index;
            // Start and end are kept as plain indices, with the selection's direction recorded
            // separately in IsSelectionReversed.
            this.SelectionStartIndex = editor.Selection.StartPosition.Index;
            this.SelectionEndIndex = editor.Selection.EndPosition.Index;
            this.IsSelectionReversed = editor.Selection.IsReversed;
            this.SelectionMode = editor.Selection.Mode;
            this.IsLayoutInvalidationSuspended = editor.EditorLayout.IsLayoutInvalidationSuspended;
        }
    }
}
