/*
 * Lays out one document line as a box for the code editor, sized from the measured text of the
 * current snapshot. MeasureOverride rebuilds the span box each pass from the line's text, or from
 * its visible part plus the fold title when the line opens a folded region, and collapses to zero
 * size when folding hides the line. ArrangeOverride then stacks the span boxes from top to bottom.
 * Changing the folding state or calling InvalidateLayout marks the line and its span boxes for a
 * new measure, while Translate shifts the line and its spans after edits without measuring again.
 */
namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Controls.CodeEditor.Folding;
    using Telerik.Windows.Controls.CodeEditor.Measurement;
    using Telerik.Windows.Documents.Code.Text;
    using Telerik.Windows.Documents.Code.Text.DataStructures;

    /// <summary>
    /// Represents a logical line.
    /// </summary>
    public class TextLineLayoutBox : LayoutBox, IComparable<TextLineLayoutBox>
    {
        private readonly List<TextLineSpanLayoutBox> lineSpanBoxes;
        private int lineNumber;
        /// <summary>
        /// Text range covered by the last measure; for the first line of a folded region it ends
        /// where the fold starts rather than at the line break.
        /// </summary>
        private Span spanIncludingLineBreak;
        private bool isRemoved;
        private LineFoldingState foldingState;
        #region Public Properties

        internal LineFoldingState FoldingState
        {
            get
            {
                return this.foldingState;
            }
            set
            {
                // Only a real change triggers invalidation, so setting the same state again costs
                // nothing.
                if (this.foldingState != value)
                {
                    this.foldingState = value;
                    this.InvalidateLayout();
                }
            }
        }

        internal bool IsRemoved
        {
            get
            {
                return this.isRemoved;
            }
        }

        /// <summary>
        /// Gets the line number.
        /// </summary>
        public int LineNumber
        {
            get
            {
                return this.lineNumber;
            }

            private set
            {
                // Valid numbers are zero-based, from 0 to LineCount - 1 of the current snapshot; a
                // 10-line snapshot accepts 0 through 9. The constructor goes through this check,
                // so a box cannot be created for a line outside the snapshot.
                if (value < 0 || value >= this.LayoutProperties.CurrentSnapshot.LineCount)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.lineNumber = value;
            }
        }

        /// <summary>
        /// Gets the textual span including the line break.
        /// </summary>
        public Span SpanIncludingLineBreak
        {
            get
            {
                return this.spanIncludingLineBreak;
            }
        }

        /// <summary>
        /// Gets the line span boxes.
        /// </summary>
        /// <value>
        /// The line span boxes.
        /// </value>
        public IEnumerable<TextLineSpanLayoutBox> LineSpanBoxes
        {
            get
            {
                return this.lineSpanBoxes;
            }
        }
        #endregion

        #region Constructor

        internal TextLineLayoutBox(LayoutProperties layoutProperties, int lineNumber)
            : base(layoutProperties)
        {
            this.LineNumber = lineNumber;
            this.lineSpanBoxes = new List<TextLineSpanLayoutBox>();
        }
        #endregion

        internal override void InvalidateLayout()
        {
            // The span boxes are invalidated too because they carry their own measured sizes.
            base.InvalidateLayout();

            foreach (TextLineSpanLayoutBox lineSpanBox in this.lineSpanBoxes)
            {
                lineSpanBox.InvalidateLayout();
            }
        }
        #region Internal Methods

        internal void MarkAsRemoved()
        {
            this.isRemoved = true;
        }

        internal void Translate(int lineDelta, int indexDelta)
        {
            // Writes the field directly, so the range check in the LineNumber setter does not
            // apply here.
            this.lineNumber += lineDelta;

            for (int i = 0; i < this.lineSpanBoxes.Count; i++)
            {
                this.lineSpanBoxes[i].Translate(indexDelta);
            }
        }
        #endregion

        #region LayoutBox

        protected override void MeasureOverride(double width)
        {
            // Clearing first drops the span boxes from the earlier measure, including on the
            // folded path below.
            this.lineSpanBoxes.Clear();

            // Lines hidden inside a fold take no space and have no span boxes.
            if (this.foldingState == LineFoldingState.Folded)
            {
                this.Width = 0;
                this.Height = 0;
                return;
            }

            TextSnapshotLine line = this.LayoutProperties.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            IRope lineRope;
            Span lineSpan;
            double additionalLineWidth = 0;

            if (this.foldingState == LineFoldingState.FirstLineInFoldedRegion)
            {
                FoldingRegion foldingRegion = this.LayoutProperties.FoldingManager.GetTopmostFoldedRegionForLine(this.LineNumber);

                Span originSpan = line.SpanIncludingLineBreak;
                // Cuts the line where the fold begins, bounded by the line end; a line spanning
                // 100..130 with a fold starting at 112 yields 100..112, and the fold title is
                // appended to that text.
                lineSpan = Span.FromBounds(originSpan.Start, Math.Min(line.SpanIncludingLineBreak.End, foldingRegion.Span.Start));
                lineRope = this.LayoutProperties.CurrentSnapshot.Substring(lineSpan);
                lineRope = lineRope.Append(foldingRegion.Title);
                // Two extra units are added to the measured text width of a line that opens a
                // fold.
                additionalLineWidth = 2;
            }
            else
            {
                lineSpan = line.SpanIncludingLineBreak;
                lineRope = this.LayoutProperties.CurrentSnapshot.Substring(lineSpan);
            }

            TextMeasurementInfo measurementInfo = RadTextMeasurer.Measure(lineRope, this.LayoutProperties.ToFontProperties());

            // The stored span excludes the title, which exists only in the measured rope.
            this.spanIncludingLineBreak = lineSpan;
            this.lineSpanBoxes.Add(new TextLineSpanLayoutBox(this.LayoutProperties, lineSpan.Start, lineSpan.Length, new Size(measurementInfo.Size.Width + additionalLineWidth, measurementInfo.Size.Height), this));

            double lineWidth = 0;
            double height = 0;

            // Width is the widest box and height the sum of heights, matching how ArrangeOverride
            // stacks boxes vertically.
            foreach (TextLineSpanLayoutBox box in this.LineSpanBoxes)
            {
                lineWidth = Math.Max(lineWidth, box.Size.Width);
                height += box.Size.Height;
            }

            this.Width = lineWidth;
            this.Height = height;
        }

        protected override void ArrangeOverride()
        {
            double y = 0;

            foreach (TextLineSpanLayoutBox box in this.LineSpanBoxes)
            {
                box.Arrange(y);
                y += box.Size.Height;
            }
        }
        #endregion

        #region IComparable<TextLineLayoutBox>

        public int CompareTo(TextLineLayoutBox other)
        {
            // A null other sorts before any box; otherwise boxes are ordered by line number alone.
            if (other == null)
            {
                return 1;
            }

            return this.LineNumber.CompareTo(other.LineNumber);
        }
        #endregion
    }
}
