using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.CodeEditor.Folding;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using Telerik.Windows.Controls.CodeEditor.UI;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;
using System.Windows;
using Telerik.Windows.Documents.Code.Text.DataStructures;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    /// <summary>
    /// Represents the layout of current document.
    /// </summary>
    class CodeEditorLayout
    {
        /// <summary>
        /// The editor for which the current layout instance is used.
        /// </summary>
        private readonly RadCodeEditor editor;

        /// <summary>
        /// The text line layout boxes contained in the current layout.
        /// </summary>
        private TextLineLayoutBoxCollection textLineBoxes;

        /// <summary>
        /// The properties of the layout that may affect the way it is measured and arranged.
        /// </summary>
        private readonly LayoutProperties layoutProperties;

        /// <summary>
        /// Used to detect changes to the layout properties which results in a layout invalidation.
        /// </summary>
        private FontProperties previousMeasureFontProperties;

        /// <summary>
        /// Gets a value that represents the in between text line (line spacing).
        /// </summary>
        internal static readonly double LINE_SPACING = 0d;

        /// <summary>
        /// Snapshot taken at suspend; the line numbers of batched changes are resolved against it.
        /// </summary>
        private TextSnapshot beforeSuspendSnapshot;
        private readonly List<TextChange> changesToInvalidateLayout;

        /// <summary>
        /// Gets the <see cref="RadCodeEditor"/> that for which the current <see cref="CodeEditorLayout"/> instance is used.
        /// </summary>
        public RadCodeEditor Editor
        {
            get { return this.editor; }
        }

        /// <summary>
        /// Gets the model width of the text, which includes all lines.
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Gets the model height of the text, which includes all lines. 
        /// </summary>
        public double Height { get; private set; }

        public Size Size
        {
            get
            {
                return new Size(this.Width, this.Height);
            }
        }

        /// <summary>
        /// Gets the element that contains the text lines that form the layout.
        /// </summary>
        public IEnumerable<TextLineLayoutBox> TextLineLayoutBoxes
        {
            get { return this.textLineBoxes; }
        }

        /// <summary>
        /// Gets a value that indicates whether the layout invalidation is suspended.
        /// </summary>
        public bool IsLayoutInvalidationSuspended { get; private set; }

        /// <summary>
        /// Gets the properties of the current layout instance that may affect the way it is measured and arranged.
        /// </summary>
        public LayoutProperties Properties
        {
            get { return this.layoutProperties; }

        }

        /// <summary>
        /// Gets the <see cref="FoldingManager"/> instance associated with the current <see cref="CodeEditorLayout"/> instance.
        /// </summary>
        /// <value>The <see cref="FoldingManager"/> instance for the current <see cref="CodeEditorLayout"/> instance.</value>
        private FoldingManager FoldingManager
        {
            get { return this.editor.FoldingManager; }
        }

        /// <summary>
        /// Initilizes new instance of the CodeEditorLayout class with the specified editor.
        /// </summary>
        /// <param name="editor">The editor for which the current layout will be used.</param>
        public CodeEditorLayout(RadCodeEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            this.editor = editor;

            this.layoutProperties = new LayoutProperties(editor);
            // This is the baseline, so the first Measure sees no property change unless fonts
            // changed after construction.
            this.previousMeasureFontProperties = layoutProperties.ToFontProperties();
            this.changesToInvalidateLayout = new List<TextChange>();

            this.InitTextLineBoxesCollection();
        }

        internal void DoOnDocumentChanged()
        {
            this.InitTextLineBoxesCollection();
        }

        /// <summary>
        /// Called when the content of the document has been changed. 
        /// All document content changes, including Undo/Redo and programmatic modifications pass through this method.
        /// </summary>
        /// <param name="e">Provides information about the changes that have occurred on the current document.</param>
        internal void OnDocumentContentChanged(TextContentChangedEventArgs e)
        {
            // Events without a recorded change leave the layout as it is.
            if (e.BeforeChangeVersion.ChangeToNextVersion != null)
            {
                if (!this.IsLayoutInvalidationSuspended)
                {
                    this.InvalidateLayout(e.BeforeChangeSnapshot, e.BeforeChangeVersion.ChangeToNextVersion, e.AfterChangeSnapshot);
                }
                else
                {
                    TextChange change = e.BeforeChangeVersion.ChangeToNextVersion;

                    // While suspended, changes are queued in arrival order and applied together on
                    // resume.
                    this.changesToInvalidateLayout.Add(change);
                }
            }
        }

        /// <summary>
        /// Called when code folding state is changed for some lines (typically the lines with folding).
        /// </summary>
        internal void OnFoldingChanged()
        {
            foreach (TextLineLayoutBox box in this.TextLineLayoutBoxes)
            {
                box.FoldingState = this.FoldingManager.GetLineFoldingState(box.LineNumber);
            }
        }

        private void InitTextLineBoxesCollection()
        {
            // Every existing box is thrown away and one new box is made per line of the current
            // snapshot.
            this.textLineBoxes = new TextLineLayoutBoxCollection();

            for (int i = 0; i < editor.Document.CurrentSnapshot.LineCount; i++)
            {
                this.textLineBoxes.Add(new TextLineLayoutBox(this.layoutProperties, i));
            }
        }

        public void SuspendLayoutInvalidation()
        {
            if (this.IsLayoutInvalidationSuspended)
            {
                // Suspension does not nest; a second call throws instead of counting.
                throw new InvalidOperationException("Layout invalidation already suspended!");
            }

            this.IsLayoutInvalidationSuspended = true;

            this.beforeSuspendSnapshot = this.Editor.Document.CurrentSnapshot;

        }

        public void ResumeLayoutInvalidation()
        {
            // This reads beforeSuspendSnapshot, so it must run before that field is cleared below.
            this.InvalidateLayout(this.changesToInvalidateLayout);

            this.changesToInvalidateLayout.Clear();

            this.IsLayoutInvalidationSuspended = false;

            this.beforeSuspendSnapshot = null;
        }

        private void InvalidateLayout(List<TextChange> originalChanges)
        {
            List<TextChange> normbefore = new List<TextChange>();

            foreach (var theChange in originalChanges)
            {
                if (theChange.LineCountDelta != 0)
                {
                    this.InitTextLineBoxesCollection();
                    return;
                }

                // Each change is copied with only its old start and texts kept, so the copies can
                // be rebased below.
                normbefore.Add(new TextChange(theChange.OldSpan.Start, theChange.OldText, theChange.NewText));
            }


            for (int i = 0; i < normbefore.Count - 1; ++i)
            {
                for (int j = i + 1; j < normbefore.Count; ++j)
                {
                    Span outer = normbefore[i].OldSpan;

                    // A later change whose old span ends past an earlier one's is shifted back by
                    // that earlier change's Delta. For example, if the earlier change inserted 3
                    // characters, a start of 20 becomes 17, which puts it in pre-suspend
                    // coordinates.
                    if (outer.End < normbefore[j].OldSpan.End)
                    {
                        TextChange ch = normbefore[j];

                        normbefore[j] = new TextChange(ch.OldSpan.Start - normbefore[i].Delta, ch.OldText, ch.NewText);
                    }
                }
            }

            // One slot per line of the pre-suspend snapshot; an index at or past this count would
            // throw.
            int[] lineShifts = new int[this.beforeSuspendSnapshot.LineCount];
            bool[] invalidateLine = new bool[this.beforeSuspendSnapshot.LineCount];

            foreach (TextChange change in normbefore)
            {
                TextSnapshotLine lineBefore = this.beforeSuspendSnapshot.GetLineFromPosition(change.OldSpan.Start);
                lineShifts[lineBefore.LineNumber] += change.Delta;
                invalidateLine[lineBefore.LineNumber] = true;
            }

            int sum = 0;

            // Shifts are summed from the top, so each line is moved by its own change plus all
            // changes above it. For example, shifts [2,0,-1] become [2,2,1].
            for (int i = 0; i < lineShifts.Length; i++)
            {
                int old = lineShifts[i];

                lineShifts[i] += sum;
                sum += old;
            }

            int lineNumber = 0;
            // Boxes are matched to lines by position in the walk, so this expects the box count to
            // still equal the pre-suspend line count.
            foreach (var box in this.TextLineLayoutBoxes)
            {
                if (invalidateLine[lineNumber])
                {
                    box.InvalidateLayout();
                }
                else
                {
                    box.Translate(0, lineShifts[lineNumber]);
                }

                lineNumber++;
            }
        }

        private void InvalidateLayout(TextSnapshot beforeChangeSnapshot, TextChange change, TextSnapshot afterChangeSnapshot)
        {
            TextSnapshotLine firstOldLine = beforeChangeSnapshot.GetLineFromPosition(change.OldSpan.Start);
            TextSnapshotLine lastOldLine = beforeChangeSnapshot.GetLineFromPosition(change.OldSpan.End);

            TextSnapshotLine lastNewLine = afterChangeSnapshot.GetLineFromPosition(change.NewSpan.End);

            // Removal goes from the last line to the first, so the lower line numbers being
            // removed have not been touched yet.
            for (int i = lastOldLine.LineNumber; i >= firstOldLine.LineNumber; i--)
            {
                this.textLineBoxes.RemoveBoxWithLineNumber(i);
            }

            // Lines after the edit are renumbered only if the line count or the text length
            // changed.
            if (change.LineCountDelta != 0 || change.Delta != 0)
            {
                int firstLineToTranslate = lastOldLine.LineNumber + 1;
                int lastLineToTranslate = beforeChangeSnapshot.LineCount - 1;

                if (change.LineCountDelta > 0)
                {
                    // When lines are added, the walk starts at the bottom, so a line is never
                    // moved onto a number that is still in use.
                    for (int i = lastLineToTranslate; i >= firstLineToTranslate; i--)
                    {
                        TextLineLayoutBox paddedLineBox = this.textLineBoxes.GetLineBoxByLineNumber(i);

                        paddedLineBox.Translate(change.LineCountDelta, change.Delta);
                    }
                }
                else
                {
                    // When lines are removed or the count is unchanged, the walk starts at the
                    // top, because the numbers below the lowest one have already been freed.
                    for (int i = firstLineToTranslate; i <= lastLineToTranslate; i++)
                    {
                        TextLineLayoutBox paddedLineBox = this.textLineBoxes.GetLineBoxByLineNumber(i);
                        paddedLineBox.Translate(change.LineCountDelta, change.Delta);
                    }
                }
            }

            // Fresh boxes cover the new range from the first old line to the last new line; they
            // start invalid and are measured on the next pass.
            for (int i = firstOldLine.LineNumber; i <= lastNewLine.LineNumber; i++)
            {
                TextLineLayoutBox lineBox = new TextLineLayoutBox(this.layoutProperties, i);

                this.textLineBoxes.Add(lineBox);
            }
        }

        /// <summary>
        /// Checks whether any of the layout properties that may influence the results from the measure and arrange methods has changed.
        /// </summary>
        /// <returns>The result of the check as a boolean value.</returns>
        private bool CheckForLayoutPropertiesChange()
        {
            FontProperties currentProperties = this.layoutProperties.ToFontProperties();
            if (this.previousMeasureFontProperties != currentProperties)
            {
                this.previousMeasureFontProperties = currentProperties;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Measures each one of the lines and the layout as a whole.
        /// </summary>
        /// <param name="width">The width constraint for the layout.</param>
        public void Measure(double width)
        {
            // The check updates the stored properties, so a change is reported only once, on the
            // first Measure after it happens.
            bool hasLayoutPropertiesChanged = this.CheckForLayoutPropertiesChange();

            double width1 = 0;
            double height1 = 0;

            foreach (TextLineLayoutBox lineBox in this.TextLineLayoutBoxes)
            {
                if (hasLayoutPropertiesChanged)
                {
                    lineBox.InvalidateLayout();
                }

                // Boxes that are still valid ignore the width, so a change of width alone does not
                // re-wrap lines.
                lineBox.Measure(width);

                // Get the model width (without trimming) the max of lines.
                width1 = Math.Max(width1, lineBox.Size.Width);

                height1 += lineBox.Size.Height + LINE_SPACING;
            }

            // Width is the widest line and height is the sum of line heights plus spacing. For
            // example, lines 14 and 16 high give 30.
            Width = width1;
            Height = height1;

            if (hasLayoutPropertiesChanged)
            {
                this.Editor.RaiseLayoutPropertiesChanged();
            }

            // The layout-properties event is raised before MeasureExecuted, so its handlers see
            // the new size but not the arrange.
            this.OnMeasureExecuted();
        }

        public void Arrange()
        {
            double runningTop = 0;

            foreach (TextLineLayoutBox lineBox in this.TextLineLayoutBoxes)
            {
                lineBox.Arrange(runningTop);
                // Every line, valid or not, gets a new top, so heights that changed above are
                // passed down.
                runningTop += lineBox.Size.Height + LINE_SPACING; ;
            }

            this.OnArrangeExecuted();
        }

        public CaretPosition GetPositionFromPoint(System.Windows.Point point)
        {
            // Y is clamped to [0, Height-1], so a click above or below the text hits the first or
            // last line. With an empty layout the upper bound becomes -1.
            point.Y = Math.Max(point.Y, 0);
            point.Y = Math.Min(point.Y, this.Height - 1);

            TextLineLayoutBox lineBox = this.textLineBoxes.FindLineBoxFromPoint(point);

            if (lineBox == null)
            {
                return null;
            }

            TextSnapshot snapshot = this.Editor.Document.CurrentSnapshot;

            TextSnapshotLine lineSnapshot = snapshot.GetLineFromLineNumber(lineBox.LineNumber);

            // The X split uses one measurement of the whole logical line and ignores wrapping and
            // horizontal offsets.
            int offset = RadTextMeasurer.SearchSplitIndex(snapshot.Substring(lineSnapshot.Span), this.layoutProperties.ToFontProperties(), point.X);

            CaretPosition position = new CaretPosition(this.editor.Document, lineBox.LineNumber, offset);

            return position;
        }

        public Point GetPointFromPosition(CaretPosition position)
        {
            TextLineLayoutBox lineBox = this.textLineBoxes.GetLineBoxByLineNumber(position.LineNumber);

            if (lineBox == null)
            {
                // A missing box gives the origin instead of an error.
                return new Point();
            }

            TextSnapshot snapshot = this.Editor.Document.CurrentSnapshot;

            TextSnapshotLine lineSnapshot = snapshot.GetLineFromLineNumber(position.LineNumber);

            // ColumnNumber is used as a character count from the line start, so it must not go
            // past the line length.
            Span span = new Span(lineSnapshot.Span.Start, position.ColumnNumber);

            TextMeasurementInfo measurementInfo = RadTextMeasurer.Measure(snapshot.Substring(span), this.layoutProperties.ToFontProperties());

            return new Point(measurementInfo.Size.Width, lineBox.BoundingRectangle.Top);
        }

        /// <summary>
        /// Gets all visible lines inside the specified <see cref="System.Windows.Rect"/> <paramref name="viewPort"/>.
        /// The order of the lines in the returned collection is preserved.
        /// </summary>
        /// <param name="viewPort">The Rect that will be used to determine the visible lines.</param>
        /// <returns>IList of TextLineSpanLayoutBox containing all visible lines inside the <paramref name="viewPort"/>.</returns>
        public IList<TextLineSpanLayoutBox> GetVisibleLines(Rect viewPort)
        {
            List<TextLineSpanLayoutBox> visibleLines = new List<TextLineSpanLayoutBox>();

            IEnumerable<TextLineLayoutBox> visibleBoxes = this.textLineBoxes.GetVisibleLines(viewPort);

            foreach (TextLineLayoutBox box in visibleBoxes)
            {
                // Folded lines are left out completely, including their span boxes.
                if (box.FoldingState != LineFoldingState.Folded)
                {
                    foreach (TextLineSpanLayoutBox span in box.LineSpanBoxes)
                    {
                        visibleLines.Add(span);
                    }
                }
            }

            return visibleLines;
        }

        /// <summary>
        /// Gets a <see cref="TextLineLayoutBox"/> corresponding to the specified line number.
        /// </summary>
        /// <param name="lineNumber">Line number corresponding to a valid <see cref="TextLineLayoutBox"/>.</param>
        /// <returns>Returns the <see cref="TextLineLayoutBox"/> instance corresponding to the specified line number. 
        /// If a valid <see cref="TextLineLayoutBox"/> for a given line number cannot be found, returns <c>null</c>.</returns>
        public TextLineLayoutBox GetLineBoxByLineNumber(int lineNumber)
        {
            return this.textLineBoxes.GetLineBoxByLineNumber(lineNumber);
        }

        /// <summary>
        /// Gets the bounding rectangle for the specified span.
        /// </summary>
        /// <param name="span">The specifed span.</param>
        /// <param name="cutToBaseline">If true the bounding rectagle Height will be set to the text measurement baseline.</param>
        /// <returns>The bounding rectangle for the specified span.</returns>
        public Rect GetLinePartBoundingRectangle(Span span, bool cutToBaseline = false)
        {
            TextSnapshotLine line = this.Editor.Document.CurrentSnapshot.GetLineFromPosition(span.Start);
            double left = 0;

            FontProperties fontProperties = this.layoutProperties.ToFontProperties();

            // The measured width of the text before the span on its line gives the rectangle's
            // left. A span starting at the line start gives left 0.
            Span before = Span.FromBounds(line.Span.Start, span.Start);

            if (!before.IsEmpty)
            {
                IRope src = this.layoutProperties.CurrentSnapshot.Substring(before);

                TextMeasurementInfo measureBefore = RadTextMeasurer.Measure(src, fontProperties);

                left = measureBefore.Size.Width;
            }

            TextLineLayoutBox lineBox = this.GetLineBoxByLineNumber(line.LineNumber);

            // A span assumed to sit on one line; a box must exist for its line or this throws.
            double top = lineBox.BoundingRectangle.Y;


            IRope existing = this.layoutProperties.CurrentSnapshot.Substring(span);

            TextMeasurementInfo measureExisting = RadTextMeasurer.Measure(existing, fontProperties);

            double width = measureExisting.Size.Width;
            double height;

            if (cutToBaseline)
            {
                // The baseline height leaves out the descent below the text, for example for
                // underline placement.
                height = measureExisting.BaselineOffset;
            }
            else
            {
                height = lineBox.BoundingRectangle.Height;
            }

            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Occurs when the layout is measured.
        /// </summary>
        public event EventHandler MeasureExecuted;

        /// <summary>
        /// Raises the MeasureExecuted event
        /// </summary>
        protected virtual void OnMeasureExecuted()
        {
            if (this.MeasureExecuted != null)
            {
                this.MeasureExecuted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the layout is arranged.
        /// </summary>
        public event EventHandler ArrangeExecuted;

        /// <summary>
        /// Raises the ArrangeExecuted event
        /// </summary>
        protected virtual void OnArrangeExecuted()
        {
            if (this.ArrangeExecuted != null)
            {
                this.ArrangeExecuted(this, EventArgs.Empty);
            }
        }
    }
}
