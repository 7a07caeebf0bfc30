using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Core;

namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    /// <summary>
    /// A balanced tree of text line layout boxes ordered by line number.
    /// </summary>
    class TextLineLayoutBoxCollection : AATree<TextLineLayoutBox>
    {
        /// <summary>
        /// Initializes a new instance of the TextLineLayoutBoxCollection class.
        /// </summary>
        public TextLineLayoutBoxCollection()
        {
        }

        private TextLineLayoutBox GetLineBoxByLineNumber(AATree<TextLineLayoutBox>.AATreeNode node, int lineNumber)
        {
            // The tree is assumed to be ordered by LineNumber, so this is a binary search,
            // logarithmic in the number of lines.
            if (node == this.sentinel)
            {
                return null;
            }

            if (lineNumber < node.value.LineNumber)
            {
                return this.GetLineBoxByLineNumber(node.left, lineNumber);
            }

            if (lineNumber > node.value.LineNumber)
            {
                return this.GetLineBoxByLineNumber(node.right, lineNumber);
            }

            return node.value;
        }

        /// <summary>
        /// Gets the line box with the specified line number, or <c>null</c> if there is none.
        /// </summary>
        /// <param name="lineNumber">The line number to search for.</param>
        /// <returns>The line box with the specified line number.</returns>
        public TextLineLayoutBox GetLineBoxByLineNumber(int lineNumber)
        {
            TextLineLayoutBox lineBox = this.GetLineBoxByLineNumber(this.root, lineNumber);

            // This can only fail if the tree order and LineNumber values disagree, for example
            // when a box was renumbered without being removed and added again.
            if (lineBox != null && lineBox.LineNumber != lineNumber)
            {
                throw new InvalidOperationException();
            }

            return lineBox;
        }

        /// <summary>
        /// Removes the line box with the specified line number and marks it as removed.
        /// </summary>
        /// <param name="lineNumber">The line number of the box to remove.</param>
        public void RemoveBoxWithLineNumber(int lineNumber)
        {
            TextLineLayoutBox lineBox = this.GetLineBoxByLineNumber(lineNumber);
            base.Remove(lineBox);
            // The box is removed from the tree before it is flagged, so span boxes that still
            // point to it report IsRemoved.
            lineBox.MarkAsRemoved();
        }

        /// <summary>
        /// The result is the opposite of the usual order: -1 means the box lies below the viewport,
        /// so the search goes left, toward lower line numbers.
        /// </summary>
        private static int CompareRectangles(Rect boundingRectangle, Rect viewPort)
        {
            if (boundingRectangle.IntersectsWithLineRect(viewPort))
            {
                return 0;
            }

            if (boundingRectangle.Top >= viewPort.Bottom)
            {
                return -1;
            }

            return 1;
        }

        private TextLineLayoutBox FindLineBoxFromPoint(AATree<TextLineLayoutBox>.AATreeNode node, Point point)
        {
            if (node == this.sentinel)
            {
                return null;
            }

            Rect boundingRectangle = node.value.BoundingRectangle;
            // The top edge counts and the bottom edge does not, so a point exactly on a boundary
            // belongs to the lower line.
            if (boundingRectangle.Top <= point.Y && point.Y < boundingRectangle.Bottom)
            {
                return node.value;
            }

            if (boundingRectangle.Top > point.Y)
            {
                return this.FindLineBoxFromPoint(node.left, point);
            }

            return this.FindLineBoxFromPoint(node.right, point);
        }

        /// <summary>
        /// Finds the line box that contains the vertical position of the specified point.
        /// </summary>
        /// <param name="point">The point to search for.</param>
        /// <returns>The line box containing the point, or <c>null</c>.</returns>
        public TextLineLayoutBox FindLineBoxFromPoint(Point point)
        {
            // Only Y matters; X is set to zero because lines are looked up by vertical position.
            return this.FindLineBoxFromPoint(this.root, new Point(0d, point.Y));
        }

        private TextLineLayoutBox FindLineBoxInViewport(AATree<TextLineLayoutBox>.AATreeNode node, Rect viewPort)
        {
            if (node == this.sentinel)
            {
                return null;
            }

            int comparison = CompareRectangles(node.value.BoundingRectangle, viewPort);
            if (comparison < 0)
            {
                return this.FindLineBoxInViewport(node.left, viewPort);
            }

            if (comparison > 0)
            {
                return this.FindLineBoxInViewport(node.right, viewPort);
            }

            return node.value;
        }

        /// <summary>
        /// Gets the line boxes that intersect vertically with the specified viewport, in line order.
        /// </summary>
        /// <param name="viewPort">The viewport to use.</param>
        /// <returns>The visible line boxes.</returns>
        public IEnumerable<TextLineLayoutBox> GetVisibleLines(Rect viewPort)
        {
            // The viewport is widened to full width, so lines that are scrolled sideways out of
            // view still count as visible.
            Rect lineRect = new Rect(0d, viewPort.Y, double.MaxValue, viewPort.Height);
            LinkedList<TextLineLayoutBox> visibleLines = new LinkedList<TextLineLayoutBox>();

            TextLineLayoutBox found = this.FindLineBoxInViewport(this.root, lineRect);
            if (found == null)
            {
                return visibleLines;
            }

            // Any line that intersects is enough; the loop then walks outward by line number in
            // both directions. A missing line number ends the walk.
            for (TextLineLayoutBox box = this.GetLineBoxByLineNumber(found.LineNumber - 1); box != null; box = this.GetLineBoxByLineNumber(box.LineNumber - 1))
            {
                if (!box.BoundingRectangle.IntersectsWithLineRect(lineRect))
                {
                    break;
                }

                // AddFirst keeps ascending line order while walking upward from the found line.
                visibleLines.AddFirst(box);
            }

            visibleLines.AddLast(found);

            for (TextLineLayoutBox box = this.GetLineBoxByLineNumber(found.LineNumber + 1); box != null; box = this.GetLineBoxByLineNumber(box.LineNumber + 1))
            {
                if (!box.BoundingRectangle.IntersectsWithLineRect(lineRect))
                {
                    break;
                }

                visibleLines.AddLast(box);
            }

            return visibleLines;
        }

        /// <summary>
        /// Returns the line numbers of the contained boxes.
        /// </summary>
        /// <returns>The line numbers separated by spaces.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            foreach (TextLineLayoutBox box in this)
            {
                // Gives a debugging view such as "0 1 2 " with a trailing space.
                builder.Append(box.LineNumber + " ");
            }

            return builder.ToString();
        }
    }
}
