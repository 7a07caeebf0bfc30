/*
 * Gathers, for one update of the editor's visuals, what is currently on screen, reading the
 * viewport, editor and document through the presenter given at construction. The visible line
 * spans are fetched from the editor layout on first access and then kept. The line-number map and
 * the visible column range are likewise built lazily from those spans and cached, so an existing
 * instance does not see later layout changes in them. Invalidate only clears the IsValid flag, and
 * nothing here sets it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.CodeEditor.Layout;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using Telerik.Windows.Controls.CodeEditor.UI.TextRendering;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents an object that is used to update the editor's visuals.
    /// </summary>
    public class UIUpdateContext
    {
        /// <summary>
        /// Maps each distinct visible line number to its line box; it is filled once from
        /// VisibleLines.
        /// </summary>
        private Dictionary<int, TextLineLayoutBox> visibleLineNumberToLineBox;
        private IList<TextLineSpanLayoutBox> visibleLines;
        /// <summary>
        /// Null until either column property is first read; both columns are then filled together.
        /// </summary>
        private int? firstVisibleColumnNumber;
        private int? lastVisibleColumnNumber;
        private bool isValid;

        internal ICodeEditorPresenter Presenter
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the currently visible area of the editor.
        /// </summary>
        public Rect Viewport
        {
            get
            {
                return this.Presenter.Viewport;
            }
        }

        public RadCodeEditor Editor
        {
            get
            {
                return this.Presenter.Editor;
            }
        }

        public TextDocument Document
        {
            get
            {
                return this.Editor.Document;
            }
        }

        /// <summary>
        /// Line number of the first visible span's parent line, or -1 when nothing is visible.
        /// </summary>
        public int FirstVisibleLineNumber
        {
            get
            {
                TextLineSpanLayoutBox firstVisibleLine = this.VisibleLines.FirstOrDefault();
                if (firstVisibleLine == null)
                {
                    return -1;
                }
                return firstVisibleLine.ParentLineBox.LineNumber;
            }
        }

        public int LastVisibleLineNumber
        {
            get
            {
                TextLineSpanLayoutBox lastVisibleLine = this.VisibleLines.LastOrDefault();
                if (lastVisibleLine == null)
                {
                    return -1;
                }
                return lastVisibleLine.ParentLineBox.LineNumber;
            }
        }

        public int FirstVisibleColumnNumber
        {
            get
            {
                if (this.firstVisibleColumnNumber == null)
                {
                    this.UpdateVisibleColumnNumbers();
                }
                return this.firstVisibleColumnNumber.Value;
            }
        }

        public int LastVisibleColumnNumber
        {
            get
            {
                if (this.lastVisibleColumnNumber == null)
                {
                    this.UpdateVisibleColumnNumbers();
                }
                return this.lastVisibleColumnNumber.Value;
            }
        }

        /// <summary>
        /// Fetched once from the layout for the viewport at first access; later reads return the
        /// same list.
        /// </summary>
        public IList<TextLineSpanLayoutBox> VisibleLines
        {
            get
            {
                if (this.visibleLines == null)
                {
                    this.visibleLines = this.Editor.EditorLayout.GetVisibleLines(this.Viewport);
                }

                return this.visibleLines;
            }
        }

        /// <summary>
        /// Distinct line numbers, because the spans of one line collapse into a single key.
        /// </summary>
        public IEnumerable<int> VisibleLineNumbers
        {
            get
            {
                this.UpdateVisibleLineNumbersToLineBoxes();

                return this.visibleLineNumberToLineBox.Keys;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
        }
        
        internal UIUpdateContext(ICodeEditorPresenter presenter)
        {
            Guard.ThrowExceptionIfNull(presenter, "presenter");
            this.Presenter = presenter;
            this.isValid = true;
        }

        /// <summary>
        /// Returns null, rather than throwing, for lines outside the visible set.
        /// </summary>
        public TextLineLayoutBox GetLineBoxByLineNumber(int lineNumber)
        {
            this.UpdateVisibleLineNumbersToLineBoxes();

            TextLineLayoutBox result;
            if (!this.visibleLineNumberToLineBox.TryGetValue(lineNumber, out result))
            {
                result = null;
            }

            return result;
        }

        private void UpdateVisibleLineNumbersToLineBoxes()
        {
            if (this.visibleLineNumberToLineBox != null)
            {
                return;
            }

            this.visibleLineNumberToLineBox = new Dictionary<int, TextLineLayoutBox>();

            // Several visible spans can share a ParentLineBox line number. They map to the same
            // line box, so each line number is stored once.
            foreach (TextLineSpanLayoutBox lineSpanBox in this.VisibleLines)
            {
                this.visibleLineNumberToLineBox[lineSpanBox.ParentLineBox.LineNumber] = lineSpanBox.ParentLineBox;
            }
        }

        /// <summary>
        /// The first column is the smallest split index at the viewport's left edge among spans
        /// that intersect the viewport. The last column is the largest end found by measuring one
        /// viewport width further from that index. For example, a split at 4 followed by 19 more
        /// gives 4 + 19 + 1 = 24.
        /// </summary>
        private void UpdateVisibleColumnNumbers()
        {
            // With no visible lines both columns stay -1, which the clamping below would otherwise
            // turn into 0.
            if (this.FirstVisibleLineNumber == -1)
            {
                this.firstVisibleColumnNumber = -1;
                this.lastVisibleColumnNumber = -1;
                return;
            }

            int maxFirstColumn = int.MaxValue;
            int maxLastColumn = int.MinValue;

            foreach (TextLineSpanLayoutBox lineSpanBox in this.VisibleLines)
            {
                if (!lineSpanBox.BoundingRectangle.IntersectsWith(this.Viewport))
                {
                    continue;
                }

                int firstColumn = RadTextMeasurer.SearchSplitIndex(
                    this.Document.CurrentSnapshot.Substring(lineSpanBox.Span),
                    this.Editor.EditorLayout.Properties.ToFontProperties(),
                    this.Viewport.Left);

                maxFirstColumn = Math.Min(maxFirstColumn, firstColumn);

                // Spans no longer than the first column have nothing past the left edge, so they
                // add no last column.
                if (lineSpanBox.Span.Length > firstColumn)
                {
                    int secondColumn = RadTextMeasurer.SearchSplitIndex(
                       this.Document.CurrentSnapshot.Substring(Span.FromBounds(lineSpanBox.Span.Start + firstColumn, lineSpanBox.Span.End)),
                       this.Editor.EditorLayout.Properties.ToFontProperties(),
                       this.Viewport.Width) + 1;

                    maxLastColumn = Math.Max(maxLastColumn, firstColumn + secondColumn);
                }
            }

            // No span intersected the viewport. After clamping, both columns become 0.
            if (maxFirstColumn == int.MaxValue)
            {
                maxFirstColumn = -1;
                maxLastColumn = -1;
            }

            // Clamping keeps the first column at 0 or more and the last column never before the
            // first, e.g. -1 and -1 become 0 and 0.
            this.firstVisibleColumnNumber = Math.Max(0, maxFirstColumn);
            this.lastVisibleColumnNumber = Math.Max(this.firstVisibleColumnNumber.Value, maxLastColumn);
        }

        /// <summary>
        /// Only flags the context; none of its cached data is cleared.
        /// </summary>
        internal void Invalidate()
        {
            this.isValid = false;
        }
    }
}
