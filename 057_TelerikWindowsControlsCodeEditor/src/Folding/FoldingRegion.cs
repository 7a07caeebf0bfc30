/*
 * Describes one foldable part of the document: its character span, cached first and last line
 * numbers, folded state, title and tooltip content for the folded view. Toggling IsFolded reports
 * a collapse-only change to the owning manager, while span changes go through Update and send
 * nothing. Equality and hashing use only span and line numbers, so a region's place in a hash set
 * changes whenever Update runs.
 */
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Folding
{
    public class FoldingRegion
    {
        private readonly FoldingManager foldingManager;
        private Span span;
        /// <summary>
        /// Cached from the snapshot at the last one-argument Update, or passed in directly by the
        /// three-argument overload.
        /// </summary>
        private int firstLineNumber;
        private int lastLineNumber;
        private bool isFolded;
        private string title;

        public int FirstLineNumber
        {
            get
            {
                return this.firstLineNumber;
            }
        }

        public int LastLineNumber
        {
            get
            {
                return this.lastLineNumber;
            }
        }

        public Span Span
        {
            get
            {
                return this.span;
            }
        }

        public bool IsFolded
        {
            get
            {
                return this.isFolded;
            }
            set
            {
                // Only real changes notify the manager, so assigning the current value causes no
                // refresh.
                if (this.isFolded != value)
                {
                    this.isFolded = value;
                    this.foldingManager.OnFoldingChanged(true);
                }
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                Guard.ThrowExceptionIfNullOrEmpty(value, "value");
                this.title = value;
            }
        }

        public object FoldedToolTipContent { get; set; }

        internal FoldingRegion(FoldingManager foldingManager, int start, int end, bool isFolded = false, string title = "...", object foldedTooltipContent = null)
            : this(foldingManager, Span.FromBounds(start, end), isFolded, title, foldedTooltipContent)
        {
        }

        internal FoldingRegion(FoldingManager foldingManager, Span span, bool isFolded = false, string title = "...", object foldedTooltipContent = null)
        {
            Guard.ThrowExceptionIfNull(foldingManager, "foldingManager");

            this.foldingManager = foldingManager;
            this.Update(span);
            // Set through the field, so constructing a folded region sends no change notification.
            this.isFolded = isFolded;
            // Goes through the property so the title meets the same null-or-empty guard as later
            // assignments.
            this.Title = title;
            this.FoldedToolTipContent = foldedTooltipContent;
        }

        internal void Update(Span span)
        {
            // Line numbers are looked up in the current snapshot, so the span must already use its
            // positions.
            TextSnapshot currentSnapshot = this.foldingManager.Editor.Document.CurrentSnapshot;
            int newFirstLineNumber = currentSnapshot.GetLineFromPosition(span.Start).LineNumber;
            int newLastLineNumber = currentSnapshot.GetLineFromPosition(span.End).LineNumber;

            this.Update(span, newFirstLineNumber, newLastLineNumber);
        }

        internal void Update(Span span, int firstLineNumber, int lastLineNumber)
        {
            this.span = span;
            this.firstLineNumber = firstLineNumber;
            this.lastLineNumber = lastLineNumber;
        }

        /// <summary>
        /// Fold state, title and tooltip are left out, so two regions with the same span and lines
        /// are equal whatever those values are.
        /// </summary>
        public override int GetHashCode()
        {
            return TelerikHelper.CombineHashCodes(this.span.GetHashCode(),
                this.firstLineNumber.GetHashCode(), this.lastLineNumber.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            FoldingRegion other = obj as FoldingRegion;

            return other != null && this.span == other.span &&
              this.firstLineNumber == other.firstLineNumber &&
              this.lastLineNumber == other.lastLineNumber;
        }

    }
}
