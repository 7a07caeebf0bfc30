using System;
using System.Diagnostics;
using System.Windows;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    /// <summary>
    /// A layot box representing a contiguous part of text withint the layout. 
    /// The text is wrapped according to the word wrapping mode and, thus, might not fit on a single line.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TextLineSpanLayoutBox : LayoutBox
    {
        /// <summary>
        /// The parent text line that contains the current span.
        /// </summary>
        readonly TextLineLayoutBox parentLineBox;

        /// <summary>
        /// The start of the span line box.
        /// </summary>
        private int start;

        /// <summary>
        /// The length of the span line box.
        /// </summary>
        private readonly int length;



        /// <summary>
        /// Gets the start of the box.
        /// </summary>
        public int Start
        {
            get
            {
                return this.start;
            }
        }

        /// <summary>
        /// Gets the end of the box.
        /// </summary>
        public int End
        {
            get
            {
                return this.Start + this.length;
            }
        }

        /// <summary>
        /// Gets the <see cref="Span"/> instance that corresponds to the current span line.
        /// </summary>
        public Span Span
        {
            get
            {
                return new Span(this.Start, this.length);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the line is removed.
        /// </summary>
        internal bool IsRemoved
        {
            get { return this.ParentLineBox.IsRemoved; }
        }

        /// <summary>
        /// Gets the dependend text line over which this line is drawn.
        /// </summary>
        public TextLineLayoutBox ParentLineBox
        {
            get { return this.parentLineBox; }
        }

        /// <summary>
        /// Gets the left layout box margin.
        /// </summary>
        public override double Left
        {
            get
            {
                // Left and Top are relative to the parent line box. For example, parent Top 40
                // with own top 15 gives 55.
                return this.ParentLineBox.Left + this.left;
            }
        }

        /// <summary>
        /// Gets the top layout box margin.
        /// </summary>
        public override double Top
        {
            get
            {
                // The Arrange override is empty, so the top set by the base Arrange is the offset
                // within the parent.
                return this.ParentLineBox.Top + this.top;
            }
        }

        /// <summary>
        /// Initializes a new instance of the TextLineSpanLayoutBox class.
        /// </summary>
        /// <param name="layoutProperties">Layout properties to be used in measure, arrange and other logic.</param>
        /// <param name="start">The start of the text span that will be represented by the layout box.</param>
        /// <param name="length">The length of the text span that will be represented by the layout box.</param>
        /// <param name="size">Size dime of the layout box.</param>
        /// <param name="parentLineBox">The parent line layout box.</param>
        internal TextLineSpanLayoutBox(LayoutProperties layoutProperties, int start, int length, Size size, TextLineLayoutBox parentLineBox)
            : base(layoutProperties)
        {
            Guard.ThrowExceptionIfNull(parentLineBox, "parentLineBox");

            this.start = start;
            this.length = length;
            // Size comes fixed from the creator; MeasureOverride does nothing, so the size never
            // changes here.
            this.Size = size;
            this.parentLineBox = parentLineBox;
        }

        /// <summary>
        /// Translates the layout box with the specified amount.
        /// </summary>
        /// <param name="indexDelta">The indexDelta to translate with.</param>
        internal void Translate(int indexDelta)
        {
            // Only the start moves; the length stays the same because the text in the span did not
            // change.
            this.start += indexDelta;
        }

        /// <summary>
        /// This method does nothing, because it doesn't override the parent line box size.
        /// </summary>
        /// <param name="width">The requested width for the layout box.</param>
        protected override void MeasureOverride(double width)
        {
        }

        /// <summary>
        /// This method does nothing.
        /// </summary>
        protected override void ArrangeOverride()
        {
        }

        /// <summary>
        /// Create an intersection part of the current <see cref="TextLineSpanLayoutBox"/>.
        /// </summary>
        /// <param name="viewPort">The viewport to use for the intersection.</param>
        /// <returns>The intersection part of the current <see cref="TextLineSpanLayoutBox"/> and <paramref name="viewPort"/>.</returns>
        internal TextLineSpanLayoutBox CreateIntersectionPart(Rect viewPort)
        {
            // viewPort is a copy of the struct, so Intersect leaves the caller's rectangle
            // unchanged.
            viewPort.Intersect(this.BoundingRectangle);
            if (viewPort.IsEmpty)
            {
                return null;
            }
            // When there is any overlap, the whole box is returned and not a clipped copy.
            return this;
        }
    }
}
