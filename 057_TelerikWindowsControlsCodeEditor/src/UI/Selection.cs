using System;
using System.Collections.Generic;
using System.Text;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents the current selection in an editor.
    /// It supports String Selection and Block Selection.
    /// </summary>
    public class Selection
    {
        private readonly RadCodeEditor editor;
        private TextDocument document;
        private readonly CaretPosition startPosition;
        private readonly CaretPosition endPosition;
        private int beginUpdateCount;
        private bool hasPositionChange;
        private TextSelectionMode mode;

        /// <summary>
        /// Gets the start position of the selection.
        /// </summary>
        public CaretPosition StartPosition
        {
            get
            {
                return this.startPosition;
            }
        }

        /// <summary>
        /// Gets the active position.
        /// </summary>
        public CaretPosition ActivePosition
        {
            // IsReversed marks that the user moved toward the document start, so the active end is
            // the start position.
            get
            {
                if (this.IsReversed)
                {
                    return this.StartPosition;
                }

                return this.EndPosition;
            }
        }

        /// <summary>
        /// Gets the anchored position.
        /// </summary>
        public CaretPosition AnchoredPosition
        {
            get
            {
                if (this.StartPosition == this.ActivePosition)
                {
                    return this.EndPosition;
                }

                return this.StartPosition;
            }
        }

        /// <summary>
        /// Gets the end position of the selection.
        /// </summary>
        public CaretPosition EndPosition
        {
            get
            {
                return this.endPosition;
            }
        }

        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        public TextSelectionMode Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                if (this.mode != value)
                {
                    // Mode changes raise SelectionChanging, but SelectionChanged only fires when a
                    // position has changed since the last event.
                    this.OnSelectionChanging();
                    this.mode = value;
                    this.OnSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the start position comes after the end position.
        /// </summary>
        public bool IsReversed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this selection is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.StartPosition == this.EndPosition;
            }
        }

        /// <summary>
        /// Gets the document which is associated with this selection.
        /// </summary>
        public TextDocument Document
        {
            get
            {
                return this.document;
            }
        }

        /// <summary>
        /// Gets an enumerable with all selected spans.
        /// </summary>
        public IEnumerable<Span> SelectedSpans
        {
            get
            {
                return this.GetSelectedSpans();
            }
        }

        /// <summary>
        /// Event raised when a selection is going to be changed.
        /// </summary>
        public event EventHandler SelectionChanging;

        /// <summary>
        /// Event raised when a selection has changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        internal Selection(RadCodeEditor editor)
        {
            Guard.ThrowExceptionIfNull(editor, "editor");

            this.editor = editor;
            // Follows the editor's document swaps; the TextDocument created below is only a
            // placeholder until the first change.
            this.editor.DocumentChanged += (s, a) => this.SetDocument(this.editor.Document);

            this.document = new TextDocument();
            this.startPosition = new CaretPosition(PositionAnchoringType.PrecedingNewLine, editor.ValidatePosition);
            this.endPosition = new CaretPosition(PositionAnchoringType.PrecedingNewLine, editor.ValidatePosition);
            this.AttachToPositionChangeEvents(this.StartPosition);
            this.AttachToPositionChangeEvents(this.EndPosition);
        }

        /// <summary>
        /// Selects the specified span.
        /// </summary>
        /// <param name="span">The span.</param>
        public void Select(Span span)
        {
            this.Select(span, false);
        }

        /// <summary>
        /// Selects the specified span.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="isReversed">if set to <c>true</c> the selection is reversed.</param>
        public void Select(Span span, bool isReversed)
        {
            // Only the end is checked against the snapshot length; a negative start is left to
            // Span.
            if (span.End > this.document.CurrentSnapshot.Length)
            {
                throw new ArgumentException("span exceeds the length of the document.");
            }

            this.BeginUpdate();
            this.StartPosition.MoveToIndex(span.Start);
            this.EndPosition.MoveToIndex(span.End);

            // The caller's reversal flag is stored without comparing positions, since span start
            // never exceeds its end.
            this.IsReversed = isReversed;
            this.EndUpdate();
        }

        /// <summary>
        /// Selects specific portion of the document using start and end position.
        /// </summary>
        /// <param name="startPosition">The start position.</param>
        /// <param name="endPosition">The end position.</param>
        public void Select(CaretPosition startPosition, CaretPosition endPosition)
        {
            if (startPosition == null)
            {
                throw new ArgumentNullException("startPosition");
            }
            if (endPosition == null)
            {
                throw new ArgumentNullException("endPosition");
            }
            if (startPosition.Document != this.Document)
            {
                throw new ArgumentException("startPosition does not belong to Selection's document.");
            }
            if (endPosition.Document != this.Document)
            {
                throw new ArgumentException("endPosition does not belong to Selection's document.");
            }
            // Skips the update when both positions already compare equal, so no change events
            // fire.
            if (startPosition != this.StartPosition || endPosition != this.EndPosition)
            {
                this.BeginUpdate();
                this.StartPosition.MoveToPosition(startPosition);
                this.EndPosition.MoveToPosition(endPosition);
                // Keeps StartPosition at or before EndPosition, recording the original direction
                // in IsReversed.
                this.ReverseIfStartIsBeforeEnd();
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Sets the selection start.
        /// </summary>
        /// <param name="startPosition">The start position.</param>
        public void SetSelectionStart(CaretPosition startPosition)
        {
            this.Select(startPosition, startPosition);
        }

        /// <summary>
        /// Sets the selection end.
        /// </summary>
        /// <param name="endPosition">The end position.</param>
        public void SetSelectionEnd(CaretPosition endPosition)
        {
            CaretPosition startPosition = null;
            // Takes the anchored end so extending keeps the anchor fixed while the other end
            // moves.
            if (!this.IsReversed)
            {
                startPosition = this.StartPosition;
            }
            else
            {
                startPosition = this.EndPosition;
            }

            this.Select(startPosition, endPosition);
        }

        /// <summary>
        /// Selects the whole document.
        /// </summary>
        public void SelectAll()
        {
            this.Select(new Span(0, this.document.CurrentSnapshot.Length));
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void Clear()
        {
            if (this.IsEmpty)
            {
                return;
            }

            this.BeginUpdate();

            // Collapses to the document start, not to the caret.
            this.StartPosition.MoveToStartOfDocument();
            this.EndPosition.MoveToStartOfDocument();

            this.EndUpdate();
        }

        /// <summary>
        /// Gets the selected text.
        /// </summary>
        /// <returns>Selected text.</returns>
        public string GetSelectedText()
        {
            if (this.IsEmpty)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();

            bool isFirst = true;
            foreach (Span selectedSpan in this.SelectedSpans)
            {
                if (!isFirst)
                {
                    // Block selections yield one span per line, joined by newlines; a string
                    // selection has one span and no separator.
                    builder.Append(Environment.NewLine);
                }

                if (!selectedSpan.IsEmpty)
                {
                    builder.Append(this.Document.CurrentSnapshot.GetText(selectedSpan));
                }

                isFirst = false;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "SelectedText=[" + this.GetSelectedText() + "]";
        }

        /// <summary>
        /// Returns whether this selection contains the specified caret position.
        /// </summary>
        /// <param name="pos">The position to check.</param>
        /// <param name="inclusive">Optional value indicating whether the span should be regarded as inclusive of its end points. Defaulted to true if not supplied</param>
        /// <returns>True if contains false if not.</returns>
        public bool ContainsPosition(CaretPosition pos, bool inclusive = true)
        {
            if (this.IsEmpty)
            {
                return false;
            }
            
            foreach (Span span in this.SelectedSpans)
            {
                if (inclusive)
                {
                    // Inclusive test: the span end points count as inside.
                    if (!(span.Start > pos.Index || pos.Index > span.End))
                    {
                        return true;
                    }
                }
                else
                {
                    if (span.Start < pos.Index && pos.Index < span.End)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a selection state.
        /// </summary>
        /// <param name="anchorPositions">A value indicating whether the selection positions should be anchored.</param>
        /// <returns>Created selection state.</returns>
        public SelectionState CreateSelectionState(bool anchorPositions)
        {
            return new SelectionState(this, anchorPositions);
        }

        /// <summary>
        /// Restores a specific selection state for this selection.
        /// </summary>
        /// <param name="selectionState">State of the selection.</param>
        public void RestoreSelectionState(SelectionState selectionState)
        {
            // Mode is restored first because the branch below and span computation depend on it.
            this.Mode = selectionState.Mode;

            if (this.Mode == TextSelectionMode.Simple)
            {
                //// easy case - just select from the start end to the selection end.
                this.Select(selectionState.StartPosition, selectionState.EndPosition);

                return;
            }

            //// more complex case - block selection
            //// get the column numbers
            int selectionStartVisualColumn = this.GetColumnNumberRespectingTabSize(selectionState.StartPosition.LineNumber, selectionState.StartPosition.ColumnNumber);

            //// iterate all lines until the selection end line checking whether the selection start column is available on that line
            CaretPosition selectionStartPosition = null;
            // The start is taken as the first line in range that reaches the stored start column,
            // at that same visual column.
            for (int i = selectionState.StartPosition.LineNumber; i <= selectionState.EndPosition.LineNumber; i++)
            {
                TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(i);
                int lineContentEndColumn = TextHelper.GetColumnNumberRespectingTabSize(line, line.Span.Length, this.editor.Properties.TabSize);
                if (selectionStartVisualColumn <= lineContentEndColumn)
                {
                    int selectionStartColumn = TextHelper.GetOriginalColumnNumberRespectingTabSize(line, selectionStartVisualColumn, this.editor.Properties.TabSize);
                    selectionStartPosition = new CaretPosition(this.Document, i, selectionStartColumn);

                    break;
                }
            }

            //// if found select starting from there till the end-point
            if (selectionStartPosition != null)
            {
                this.Select(selectionStartPosition, selectionState.EndPosition);
            }
        }

        private void SetDocument(TextDocument document)
        {
            // Bracketing by an update makes both positions move to the new document before any
            // listener sees them.
            this.BeginUpdate();

            this.document = document;
            this.StartPosition.SetDocument(document);
            this.EndPosition.SetDocument(document);

            this.EndUpdate();
        }

        private List<Span> GetSelectedSpans()
        {
            int startLine = this.StartPosition.LineNumber;
            int endLine = this.EndPosition.LineNumber;
            return this.GetSelectedSpans(startLine, endLine);
        }

        private int GetColumnNumberRespectingTabSize(int lineNumber, int columnNumber)
        {
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(lineNumber);
            return TextHelper.GetColumnNumberRespectingTabSize(line, columnNumber, this.editor.Properties.TabSize);
        }

        internal List<Span> GetSelectedSpans(int startLine, int endLine)
        {
            List<Span> spans = new List<Span>();
            if (this.Mode == TextSelectionMode.Simple)
            {
                spans.Add(Span.FromBounds(this.StartPosition.Index, this.EndPosition.Index));
            }
            else
            {
                // Block bounds come from both ends in visual columns; left and right are ordered
                // since either end may be further right.
                int startColumn = this.GetColumnNumberRespectingTabSize(this.StartPosition.LineNumber, this.StartPosition.ColumnNumber);
                int endColumn = this.GetColumnNumberRespectingTabSize(this.EndPosition.LineNumber, this.EndPosition.ColumnNumber);

                int left = Math.Min(startColumn, endColumn);
                int right = Math.Max(startColumn, endColumn);

                for (int i = startLine; i <= endLine; i++)
                {
                    TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(i);
                    int lineStartColumn = left;

                    int lineContentEndColumn = TextHelper.GetColumnNumberRespectingTabSize(line, line.Span.Length, this.editor.Properties.TabSize);
                    int lineEndColumn = Math.Min(lineContentEndColumn, right);

                    // Lines shorter than the left edge add no span, so fewer spans than lines can
                    // result.
                    if (lineStartColumn <= lineEndColumn)
                    {
                        lineStartColumn = TextHelper.GetOriginalColumnNumberRespectingTabSize(line, lineStartColumn, this.editor.Properties.TabSize);
                        lineEndColumn = TextHelper.GetOriginalColumnNumberRespectingTabSize(line, lineEndColumn, this.editor.Properties.TabSize);

                        // Visual columns were turned back into character offsets and added to the
                        // line start for a document span.
                        Span span = new Span(line.Span.Start + lineStartColumn, lineEndColumn - lineStartColumn);
                        spans.Add(span);
                    }
                }
            }

            return spans;
        }

        private void ReverseIfStartIsBeforeEnd()
        {
            // Positions are swapped so Start precedes End; a nested update keeps the swap from
            // raising events mid-way.
            this.IsReversed = this.StartPosition > this.EndPosition;
            if (this.IsReversed)
            {
                this.BeginUpdate();
                int temp = this.StartPosition.Index;
                this.StartPosition.MoveToPosition(this.EndPosition);
                // Index saved first because moving Start overwrites it.
                this.EndPosition.MoveToIndex(temp);
                this.EndUpdate();
            }
        }

        private void BeginUpdate()
        {
            // Changing is raised before the counter rises, so only the outermost BeginUpdate
            // notifies.
            this.OnSelectionChanging();
            this.beginUpdateCount++;
        }

        private void EndUpdate()
        {
            // An unmatched EndUpdate throws instead of letting the counter go negative.
            if (this.beginUpdateCount == 0)
            {
                throw new InvalidOperationException("There is no active update to end.");
            }

            this.beginUpdateCount--;

            // Raised after decrementing, so only the outermost EndUpdate can notify.
            this.OnSelectionChanged();
        }

        private void AttachToPositionChangeEvents(CaretPosition position)
        {
            position.PositionChanging += this.Position_PositionChanging;
            position.PositionChanged += this.Position_PositionChanged;
        }

        private void Position_PositionChanging(object sender, EventArgs e)
        {
            this.OnSelectionChanging();
        }

        private void Position_PositionChanged(object sender, EventArgs e)
        {
            // Recorded even during an update, so the outer EndUpdate still reports a position
            // move.
            this.hasPositionChange = true;
            this.OnSelectionChanged();
        }

        /// <summary>
        /// Invoked when the selection is going to change.
        /// </summary>
        protected virtual void OnSelectionChanging()
        {
            if (this.beginUpdateCount > 0)
            {
                return;
            }

            if (this.SelectionChanging != null)
            {
                this.SelectionChanging(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invoked when the selection has changed.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            if (this.beginUpdateCount > 0)
            {
                return;
            }

            // SelectionChanged only fires when a position actually changed; the flag resets after
            // firing.
            if (this.hasPositionChange)
            {
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, System.EventArgs.Empty);
                }

                this.hasPositionChange = false;
            }
        }
    }
}
