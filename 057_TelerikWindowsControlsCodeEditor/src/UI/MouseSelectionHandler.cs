/*
 * Turns mouse down, move and up calls on the document into caret moves, word and line selections,
 * drag selection, and drag-and-drop of the selected text. A press records its position and then
 * either starts tracking (single click) or selects according to the click count (multi-click). A
 * move past a small threshold turns tracking into either select-dragging or, when the press landed
 * inside the selection, move-selection dragging with a drop marker. The release finishes the
 * gesture and resets the flags. Callers feed the three Register methods in down, move, up order,
 * because they share the flags, positions and click counter kept in the fields.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.CodeEditor.UI.Input;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;
using InputType = Telerik.Windows.Controls.CodeEditor.UI.Input.InputType;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	internal class MouseSelectionHandler
    {
        /// <summary>
        /// Raised only from CancelSelection, and only when it cleared a selection that was not
        /// empty.
        /// </summary>
        public EventHandler SelectionEnded;

        /// <summary>
        /// A distance in view coordinates, compared with the larger of the horizontal and vertical
        /// offsets. A move from (10,10) to (13,12) stays a click, while a move to (14,10) starts a
        /// drag.
        /// </summary>
        private static readonly int MOUSE_MOVE_THRESHOLD = 3;
        /// <summary>
        /// Milliseconds. Two presses closer together than this count as one multi-click sequence.
        /// </summary>
        private static readonly double CLICK_TIMESPAN = 400;
        
        private TextDocument document;
        private ICodeEditorPresenter presenter;

        /// <summary>
        /// Set on a single press and cleared once a drag begins or the gesture ends. While it is
        /// set, further single presses are ignored.
        /// </summary>
        private bool isTracking = false;
        private bool isSelectDragging = false;
        private bool isMoveSelectionDragging = false;

        private bool isClickSelecting = false;
        /// <summary>
        /// Set when a press lands inside the current selection without Shift, so the release puts
        /// the caret there instead of clearing the selection at once. Any drag cancels it.
        /// </summary>
        private bool moveCaretOnMouseUp = false;
        /// <summary>
        /// Until a drag starts this still holds the press point, so the drag start is computed from
        /// the press and not from the current pointer.
        /// </summary>
        private Point lastTrackingPosition;
        private Point lastButtonDownPosition;
        private CaretPosition dragStartPosition;
        /// <summary>
        /// Created once in the constructor and moved in place during move-selection drags. It is
        /// read again on release to decide where the text goes.
        /// </summary>
        private CaretPosition dropPosition;

        private bool shiftPressed = false;
        /// <summary>
        /// Counts the presses after the first in the current multi-click sequence: 0 for a single
        /// click, 1 for a double click, 2 for a triple click.
        /// </summary>
        private int subsequentClicks;
        private DateTime lastRegisteredButtonDown;

        /// <summary>
        /// The anchor range kept while select-dragging. It is either the drag start point or the
        /// word or line chosen by a preceding multi-click. It is null when Shift started the drag,
        /// and then only the selection end follows the pointer.
        /// </summary>
        private CaretPosition selectionStartPosition;
        private CaretPosition selectionEndPosition;

        /// <summary>
        /// Gets a value indicating whether the mouse is currently dragging in the document.
        /// </summary>
        public bool IsDragging
        {
            get { return this.isSelectDragging || this.isMoveSelectionDragging; }
        }

        public bool IsMoveSelectionDragging
        {
            get { return this.isMoveSelectionDragging; }
        }

        public bool IsTracking
        {
            get { return this.isTracking; }
        }

        public bool IsClickSelecting
        {
            get { return this.isClickSelecting; }
        }

        public CaretPosition DropPosition
        {
            get { return this.dropPosition; }
        }

        private bool IsReadOnly
        {
            get
            {
                // A missing presenter or editor counts as read-only, so a drag inside the
                // selection then only changes the cursor.
                return this.presenter == null || this.presenter.Editor == null || this.presenter.Editor.IsReadOnly;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseSelectionHandler"/> class.
        /// </summary>
        /// <param name="editor">The editor to control.</param>
        public MouseSelectionHandler(RadCodeEditor editor)
            : this(editor.Document, editor.EditorPresenter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseSelectionHandler"/> class.
        /// </summary>
        /// <param name="document">The document to control.</param>
        /// <param name="presenter">The editor presenter.</param>
        public MouseSelectionHandler(TextDocument document, ICodeEditorPresenter presenter)
        {
            this.document = document;
            this.dropPosition = new CaretPosition(this.document);
            this.presenter = presenter;
        }

        private void RaiseSelectionEnded()
        {
            // Reads the field once, so the null check and the call use the same delegate.
            EventHandler handler = this.SelectionEnded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the current press time and compares it with the previous one. Presses 250 ms
        /// apart increment subsequentClicks and return true; presses 500 ms apart reset it to 0 and
        /// return false. Mouse moves past the threshold set the stored time to DateTime.MinValue,
        /// which makes the next press a single click.
        /// </summary>
        private bool CheckMultipleClick()
        {
            DateTime originalTimestamp = this.lastRegisteredButtonDown;
            this.lastRegisteredButtonDown = DateTime.Now;

            if (this.lastRegisteredButtonDown - originalTimestamp < TimeSpan.FromMilliseconds(CLICK_TIMESPAN))
            {
                this.subsequentClicks++;
                return true;
            }
            else
            {
                this.subsequentClicks = 0;
                return false;
            }
        }

        /// <summary>
        /// Registers the document-level mouse button down.
        /// </summary>
        /// <param name="ctrlPressed">A value indicating whether the Ctrl key is pressed.</param>
        /// <param name="shiftPressed">A value indicating whether the Shift key is pressed.</param>
        /// <param name="position">The mouse position.</param>
        /// <param name="inputType">Type of the input.</param>
        public void RegisterDocumentMouseDown(bool ctrlPressed, bool shiftPressed, Point position, InputType inputType = InputType.Mouse)
        {
            // When selection is disabled in the editor, every Register call returns at once and
            // leaves all state untouched.
            if (this.presenter != null && presenter.Editor != null && !presenter.Editor.IsSelectionEnabled)
            {
                return;
            }

            var uiElement = this.presenter as UIElement;
            if (uiElement != null)
            {
                // Capture keeps mouse events going to the presenter while the pointer is outside
                // it during a drag. RegisterDocumentMouseUp releases the capture.
                uiElement.CaptureMouse();
            }

            this.lastTrackingPosition = position;
            this.lastButtonDownPosition = position;

            // CheckMultipleClick must run on every press, because it also records the timestamp
            // the next press is measured against.
            if (!this.CheckMultipleClick())
            {
                this.RegisterDocumentSingleMouseDown(ctrlPressed, shiftPressed, position);
            }
            else
            {
                this.RegisterDocumentMultipleMouseDown(ctrlPressed, shiftPressed, position);
            }

            // The caret jumps to the press point right away, with two exceptions. After a word or
            // line selection the caret is already at its end, and after a press inside the
            // selection the caret waits for the release.
            if (!this.IsClickSelecting && !this.moveCaretOnMouseUp)
            {
                this.SetDocumentPosition(this.presenter.Editor.CaretPosition, position, false);
            }
        }

        private void RegisterDocumentSingleMouseDown(bool ctrlPressed, bool shiftPressed, Point position)
        {
            if (this.presenter != null && presenter.Editor != null && !presenter.Editor.IsSelectionEnabled)
            {
                return;
            }

            // This is cleared first, so any multi-click state ends even if the press is then
            // ignored below.
            this.isClickSelecting = false;

            if (this.isTracking)
            {
                return;
            }

            // A press that arrives while a drag is still marked active finishes that drag as a
            // release would, and no new gesture starts.
            if (this.isSelectDragging || this.isMoveSelectionDragging)
            {
                this.RegisterDocumentMouseUp();
                return;
            }

            this.isTracking = true;
            this.shiftPressed = shiftPressed;

            CaretPosition clickedPosition = new CaretPosition(this.document);
            // Resolves the document position under the press without touching the editor caret.
            this.SetDocumentPosition(clickedPosition, this.lastTrackingPosition, true);

            // A press inside the selection without Shift keeps the selection, so a following drag
            // can move it. A press outside it with Ctrl or Shift keeps the existing selection too.
            if (this.presenter.Editor.Selection.ContainsPosition(clickedPosition, true) && !shiftPressed)
            {
                this.moveCaretOnMouseUp = true;
            }
            else if (!ctrlPressed && !shiftPressed)
            {
                presenter.Editor.Selection.Clear();
            }
        }

        private void RegisterDocumentMultipleMouseDown(bool ctrlPressed, bool shiftPressed, Point position)
        {
            if (this.presenter != null && presenter.Editor != null && !presenter.Editor.IsSelectionEnabled)
            {
                return;
            }

            // With Ctrl held, the existing selection is kept instead of cleared.
            if (!ctrlPressed)
            {
                presenter.Editor.Selection.Clear();
            }

            this.isClickSelecting = true;

            this.isTracking = true;
            this.isSelectDragging = false;
            this.isMoveSelectionDragging = false;

            // Cycles through word, line and nothing. Without Ctrl, a double click gives 1 (word),
            // a triple click gives 2 (line), and a fourth click gives 3, which is 0 modulo 3 and
            // leaves the selection cleared. Ctrl shifts the cycle by one, so a Ctrl double click
            // already selects the line.
            int selectionModifier = ctrlPressed ? this.subsequentClicks + 1 : this.subsequentClicks;

            if (selectionModifier % 3 == 1)
            {
                this.SelectWord(position);
            }
            else if (selectionModifier % 3 == 2)
            {
                this.SelectLine(position);
            }
        }

        /// <summary>
        /// Registers the document-level mouse move.
        /// </summary>
        /// <param name="position">The mouse position.</param>
        /// <param name="inputType">Type of the input.</param>
        public void RegisterDocumentMouseMove(Point position, InputType inputType = InputType.Mouse)
        {
            if (this.presenter != null && presenter.Editor != null && !presenter.Editor.IsSelectionEnabled)
            {
                return;
            }

            // Repeated reports of the same point are ignored, so the tracking state changes only
            // on real movement.
            if (this.lastTrackingPosition == position)
            {
                return;
            }

            // Measured from the last press, so slow moves between clicks still add up.
            bool beyondThreshold = Math.Max(Math.Abs(this.lastButtonDownPosition.X - position.X), Math.Abs(this.lastButtonDownPosition.Y - position.Y)) > MOUSE_MOVE_THRESHOLD;

            // The first move past the threshold after a single press decides the kind of drag. The
            // offset is measured from lastTrackingPosition, which still holds the press point at
            // this stage.
            if (this.isTracking && !this.isSelectDragging && !this.isMoveSelectionDragging)
            {
                double xMove = Math.Abs(this.lastTrackingPosition.X - position.X);
                double yMove = Math.Abs(this.lastTrackingPosition.Y - position.Y);

                if (Math.Max(xMove, yMove) > MOUSE_MOVE_THRESHOLD)
                {
                    this.isTracking = false;
                    this.moveCaretOnMouseUp = false;

                    this.dragStartPosition = new CaretPosition(this.document);
                    // The drag start is resolved from the press point, so the selection begins
                    // where the button went down.
                    this.SetDocumentPosition(this.dragStartPosition, this.lastTrackingPosition, true);

                    // Moving text starts only after a single click strictly inside the selection.
                    // A press exactly on its start or end begins a new selection instead.
                    if (presenter.Editor.Selection.ContainsPosition(this.dragStartPosition, true) &&
                        presenter.Editor.Selection.StartPosition != this.dragStartPosition &&
                        presenter.Editor.Selection.EndPosition != this.dragStartPosition &&
                        this.subsequentClicks == 0)
                    {
                        if (this.IsReadOnly)
                        {
                            // In a read-only editor only the cursor changes. No drag flag is set,
                            // so later moves just update the tracking position until the release
                            // resets the cursor to the I-beam.
                            presenter.Editor.EditorPresenter.Cursor = Cursors.No;
                        }
                        else
                        {
                            this.isMoveSelectionDragging = true;
                            this.lastTrackingPosition = position;

                            if (this.presenter != null)
                            {
                                this.presenter.ShowDropMarker(this.dragStartPosition);
                            }

                            // Puts the drop position and drop marker under the current pointer at
                            // once.
                            this.UpdateSelectionAndCaretPosition();
                        }
                    }
                    else
                    {
                        this.isSelectDragging = true;
                        if (!this.shiftPressed)
                        {
                            // After a multi-click that left a selection, the selected word or line
                            // becomes the anchor range, so dragging grows outward from it.
                            // Otherwise the anchor collapses to the drag start point.
                            if (this.presenter.Editor.Selection.IsEmpty || this.subsequentClicks == 0)
                            {
                                this.selectionStartPosition = this.dragStartPosition;
                                this.selectionEndPosition = this.dragStartPosition;
                            }
                            else
                            {
                                this.selectionStartPosition = new CaretPosition(presenter.Editor.Selection.StartPosition);
                                this.selectionEndPosition = new CaretPosition(presenter.Editor.Selection.EndPosition);
                            }

                            // The selection is not updated here; the first change appears on the
                            // next move.
                            this.lastTrackingPosition = position;
                        }
                        else
                        {
                            // With Shift the anchor range stays null, so
                            // UpdateSelectionAndCaretPosition moves only the selection end and
                            // extends the existing selection from its start.
                            this.lastTrackingPosition = position;
                            this.UpdateSelectionAndCaretPosition();
                        }
                    }
                }
            }
            else
            {
                // While a drag is active, or when no press is being tracked, each move just
                // follows the pointer.
                this.lastTrackingPosition = position;
                this.UpdateSelectionAndCaretPosition();
            }

            // Movement past the threshold, or during a drag, ends the multi-click sequence, so the
            // next press counts as a single click.
            if (beyondThreshold || this.IsDragging)
            {
                this.lastRegisteredButtonDown = DateTime.MinValue;
                this.subsequentClicks = 0;
                this.isClickSelecting = false;
            }
        }

        /// <summary>
        /// Registers the document-level mouse button up.
        /// </summary>
        /// <param name="inputType">Type of the input.</param>
        public void RegisterDocumentMouseUp(InputType inputType = InputType.Mouse)
        {
            if (this.presenter != null && presenter.Editor != null && !presenter.Editor.IsSelectionEnabled)
            {
                return;
            }

            var uiElement = this.presenter as UIElement;
            if (uiElement != null)
            {
                uiElement.ReleaseMouseCapture();
            }

            // For a press inside the selection with no drag, the flags are cleared first and the
            // caret moves to the press point. CancelSelection then clears the selection and raises
            // SelectionEnded if the selection was not empty.
            if (this.moveCaretOnMouseUp)
            {
                this.ClearStateFlags();
                this.SetDocumentPosition(this.presenter.Editor.CaretPosition, this.lastTrackingPosition, true);
                this.CancelSelection();
            }
            else
            {
                // The text is moved before the final update. Flags are cleared last, because
                // UpdateSelectionAndCaretPosition does nothing once the drag flags are off.
                if (this.isMoveSelectionDragging)
                {
                    this.MoveSelectedDocument();
                }

                this.UpdateSelectionAndCaretPosition();
                this.ClearStateFlags();
            }
        }

        private void MoveSelectedDocument()
        {
            if (this.presenter != null)
            {
                this.presenter.HideDropMarker();
            }

            // Dropping back inside the selection leaves the text where it is.
            if (this.presenter.Editor.Selection.ContainsPosition(this.dropPosition, true))
            {
                return;
            }

            // When KeyboardHelper reports its Ctrl check as pressed, false is passed, so the
            // editor is told not to clear selections after the move.
            bool shouldClearSelections = !KeyboardHelper.IsCtrlOrMacPressed();
            presenter.Editor.MoveSelection(this.dropPosition, shouldClearSelections);
        }

        /// <summary>
        /// Handles document-level caret position changes.
        /// </summary>
        /// <param name="ctrlPressed">A value indicating whether the Ctrl key is pressed.</param>
        /// <param name="shiftPressed">A value indicating whether the Shift key is pressed.</param>
        public void HandleDocumentCaretPositionChanged(bool ctrlPressed, bool shiftPressed)
        {
            // Caret changes caused by an ongoing mouse gesture, or made with Shift held, leave the
            // selection alone. Any other caret change cancels it.
            if (this.isTracking || this.isSelectDragging || this.isMoveSelectionDragging || shiftPressed)
            {
                return;
            }

            this.CancelSelection();
        }

        /// <summary>
        /// Acts only during a drag. It resolves the pointer to a document position, then moves
        /// either the caret and selection (select drag) or the drop position and marker (move
        /// drag).
        /// </summary>
        private void UpdateSelectionAndCaretPosition()
        {
            if (this.isSelectDragging || this.isMoveSelectionDragging)
            {
                CaretPosition positionToMove = new CaretPosition(this.document);
                this.SetDocumentPosition(positionToMove, this.lastTrackingPosition, true);

                if (this.isSelectDragging && positionToMove != presenter.Editor.CaretPosition)
                {
                    presenter.Editor.CaretPosition.MoveToPosition(positionToMove);

                    if (this.selectionStartPosition != null && this.selectionEndPosition != null)
                    {
                        // Keeps the anchor range selected and grows it toward the pointer. With an
                        // anchor word at columns 10 to 15 of a line, a pointer at 5 selects 5 to
                        // 15, a pointer at 20 selects 10 to 20, and anywhere from 10 to 15 keeps
                        // exactly 10 to 15.
                        if (positionToMove < this.selectionStartPosition)
                        {
                            presenter.Editor.Selection.SetSelectionStart(positionToMove);
                            presenter.Editor.Selection.SetSelectionEnd(this.selectionEndPosition);
                        }
                        else if (positionToMove > this.selectionEndPosition)
                        {
                            presenter.Editor.Selection.SetSelectionStart(this.selectionStartPosition);
                            presenter.Editor.Selection.SetSelectionEnd(positionToMove);
                        }
                        else
                        {
                            presenter.Editor.Selection.SetSelectionStart(this.selectionStartPosition);
                            presenter.Editor.Selection.SetSelectionEnd(this.selectionEndPosition);
                        }
                    }
                    else
                    {
                        // Without an anchor range (a Shift drag), only the active end follows the
                        // pointer.
                        presenter.Editor.Selection.SetSelectionEnd(positionToMove);
                    }
                }

                // The drop marker moves only when the position actually changes.
                if (this.isMoveSelectionDragging && positionToMove != this.dropPosition)
                {
                    this.dropPosition.MoveToPosition(positionToMove);

                    if (this.presenter != null)
                    {
                        this.presenter.MoveDropMarker(positionToMove);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the document selection.
        /// </summary>
        /// <returns>true if the selection chanage is done, otherwise false.</returns>
        public bool CancelSelection()
        {
            // During a move drag, the drag is abandoned and the marker hidden, but the selection
            // is kept and false is returned.
            if (this.isMoveSelectionDragging)
            {
                this.ClearStateFlags();
                this.presenter.HideDropMarker();

                return false;
            }

            this.ClearStateFlags();
            if (this.presenter.Editor.Selection.IsEmpty)
            {
                return false;
            }

            this.presenter.Editor.Selection.Clear();
            this.RaiseSelectionEnded();
            return true;
        }

        private void ClearStateFlags()
        {
            this.isTracking = false;
            this.isSelectDragging = false;
            this.isMoveSelectionDragging = false;
            this.isClickSelecting = false;
            this.moveCaretOnMouseUp = false;

            this.selectionStartPosition = null;
            this.selectionEndPosition = null;

            // This also undoes the not-allowed cursor set during read-only drags.
            this.presenter.Editor.EditorPresenter.Cursor = Cursors.IBeam;
        }

        /// <summary>
        /// The third argument is false only when the editor caret is placed on a press; every other
        /// call passes true.
        /// </summary>
        private void SetDocumentPosition(CaretPosition caretPosition, Point position, bool moveToNextIfOutOfBox)
        {
            if (this.presenter != null)
            {
                this.presenter.MoveCaretToPositionInView(caretPosition, position, moveToNextIfOutOfBox);
            }
        }

        internal void SelectWord(Point position)
        {
            // A point that maps to no document position selects nothing.
            CaretPosition pointerPosition = this.presenter.GetPositionFromViewPoint(position);
            if (pointerPosition == null)
            {
                return;
            }

            CaretPosition wordStart = new CaretPosition(pointerPosition);
            wordStart.MoveToCurrentWordStart();

            CaretPosition wordEnd = new CaretPosition(pointerPosition);
            wordEnd.MoveToCurrentWordEnd();

            this.MoveToPositionAndSelect(wordStart, wordEnd);
        }

        private void SelectLine(Point position)
        {
            CaretPosition pointerPosition = this.presenter.GetPositionFromViewPoint(position);
            if (pointerPosition == null)
            {
                return;
            }

            CaretPosition lineStart = new CaretPosition(pointerPosition);
            lineStart.MoveToLineStart();

            CaretPosition lineEnd = new CaretPosition(pointerPosition);
            lineEnd.MoveToLineEnd();

            this.MoveToPositionAndSelect(lineStart, lineEnd);
        }

        private void MoveToPositionAndSelect(CaretPosition start, CaretPosition end)
        {
            // The caret goes to the end of the range before the selection is made, so after a
            // double or triple click it sits at the end of the word or line.
            this.presenter.Editor.CaretPosition.MoveToPosition(end);
            this.presenter.Editor.Selection.Select(start, end);
        }
    }
}
