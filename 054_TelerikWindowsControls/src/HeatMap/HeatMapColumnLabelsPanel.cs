namespace Telerik.Windows.Controls.HeatMap
{
    using System;
    using System.Windows;

    /// <summary>
    /// Represents a panel which is made to host column and row labels of <see cref="RadHeatMap"/> control.
    /// </summary>
    public class HeatMapColumnLabelsPanel : HeatMapLabelsPanelBase
    {
        /// <summary>
        /// The identifier for the <see cref="Position"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(HeatMapColumnLabelsPanelPosition), typeof(HeatMapColumnLabelsPanel), new PropertyMetadata(HeatMapColumnLabelsPanelPosition.Top));

        /// <summary>
        /// When 0 or less, the number of children is used instead, so labels are spaced as if each
        /// child were one column.
        /// </summary>
        internal int ColumnsCount;

        /// <summary>
        /// Gets or sets with which side of <see cref="HeatMapColorGrid"/> the labels panel is positioned.
        /// </summary>
        /// <value>The position.</value>
        public HeatMapColumnLabelsPanelPosition Position
        {
            get { return (HeatMapColumnLabelsPanelPosition)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent element can give to the child elements.</param>
        /// <returns>The size that this element determines it needs during layout, based on its calculations of child element sizes</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double neededHeight = 0;

            int columns;

            // With ColumnsCount unset, a panel holding 5 labels divides its width into 5 cells.
            if (this.ColumnsCount > 0)
            {
                columns = this.ColumnsCount;
            }
            else
            {
                columns = this.Children.Count;
            }

            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapColumnLabel label = this.Children[i] as HeatMapColumnLabel;
                if (label != null)
                {
                    double left = 0;
                    double right = 0;
                    double labelAvailableWidth = double.PositiveInfinity;

                    // Cell edges can only be derived from a finite width; with infinite width each
                    // label is measured unconstrained.
                    if (!double.IsInfinity(availableSize.Width))
                    {
                        this.CalculateLeftAndRightForMeasure(label.Index, columns, availableSize.Width, out left, out right);
                        // left is truncated to match the integer x that arrange uses. For left
                        // 33.5 and right 66, the label gets 66 - 33 = 33 pixels.
                        labelAvailableWidth = this.ClipLabelsToBounds ? right - (int)left : double.PositiveInfinity;
                    }

                    label.Measure(new Size(labelAvailableWidth, double.PositiveInfinity));
                    neededHeight = Math.Max(neededHeight, label.DesiredSize.Height);
                }
            }

            // With infinite width the panel asks for none, leaving the width to the grid; the
            // height is the tallest label.
            double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;

            return new Size(width, neededHeight);
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base Panel arrange returns finalSize, so the labels share the full final width
            // and height.
            Size result = base.ArrangeOverride(finalSize);

            int columns;

            if (this.ColumnsCount > 0)
            {
                columns = this.ColumnsCount;
            }
            else
            {
                columns = this.Children.Count;
            }

            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapColumnLabel label = this.Children[i] as HeatMapColumnLabel;
                if (label != null)
                {
                    double left;
                    double right;

                    this.CalculateLeftAndRightForArrange(label.Index, columns, label.HorizontalAlignment, label.DesiredSize.Width, result.Width, out left, out right);
                    // left is cast to an integer pixel so labels start on whole pixels; width is
                    // measured from that truncated left.
                    label.Arrange(new Rect((int)left, 0, right - (int)left, result.Height));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the cell span of the column at index. Both edges are moved back by the border
        /// offset, so a label covers the border to its left. The first column starts at 0 and the
        /// last ends at availableWidth.
        /// </summary>
        private void CalculateLeftAndRightForMeasure(int index, int actualColumnsCount, double availableWidth, out double left, out double right)
        {
            // On the leftmost column, always use the available size.
            if (index == 0)
            {
                left = 0;
            }
            else
            {
                // The width is truncated to int, as the colour grid computes its cells from whole
                // pixels.
                left = HeatMapColorGrid.CalculateCellInnerStartX(
                    index,
                    actualColumnsCount,
                    (int)availableWidth,
                    this.CellBorderThickness);
                // A border of 1 shifts by a full pixel; other widths shift by half. For example, a
                // border of 4 shifts by 2.
                left -= this.CellBorderThickness == 1 ? 1 : this.CellBorderThickness / 2.0;
                // Clamped so a thick border on the second column can never give a negative edge.
                left = Math.Max(0, left);
            }

            // The last column takes all remaining width, absorbing any rounding left over from the
            // integer cell math.
            if (index == actualColumnsCount - 1)
            {
                right = availableWidth;
            }
            else
            {
                right = HeatMapColorGrid.CalculateCellInnerStartX(
                    index + 1,
                    actualColumnsCount,
                    (int)availableWidth,
                    this.CellBorderThickness);
                right -= this.CellBorderThickness == 1 ? 1 : this.CellBorderThickness / 2.0;
                right = Math.Max(0, right);
            }
        }

        /// <summary>
        /// Starts from the cell span and then narrows or moves it by alignment. With clipping, the
        /// result never leaves the cell.
        /// </summary>
        private void CalculateLeftAndRightForArrange(int index, int actualColumnsCount, HorizontalAlignment horizontalAlignment, double labelDesiredWidth, double availableWidth, out double left, out double right)
        {
            this.CalculateLeftAndRightForMeasure(index, actualColumnsCount, availableWidth, out left, out right);

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Right:
                    double oldLeft = left;

                    // A right-aligned label grows leftwards from the cell's right edge; clipping
                    // stops it crossing the cell's left edge.
                    left = right - labelDesiredWidth;
                    if (this.ClipLabelsToBounds)
                    {
                        left = Math.Max(left, oldLeft);
                    }
                    break;
                case HorizontalAlignment.Left:
                    double oldRight = right;

                    // A left-aligned label grows rightwards; clipping caps it at the cell's right
                    // edge.
                    right = left + labelDesiredWidth;
                    if (this.ClipLabelsToBounds)
                    {
                        right = Math.Min(right, oldRight);
                    }
                    break;
                case HorizontalAlignment.Center:
                    // For cell 0..40 and a 60-wide label, the unclipped span is -10..50; clipped,
                    // it is 0..40.
                    double remRight = (left + right) / 2;
                    double newLeft = remRight - labelDesiredWidth / 2;
                    double newRight = newLeft + labelDesiredWidth;

                    if (this.ClipLabelsToBounds)
                    {
                        left = Math.Max(left, newLeft);
                        right = Math.Min(right, newRight);
                    }
                    else
                    {
                        left = newLeft;
                        right = newRight;
                    }
                    break;
                case HorizontalAlignment.Stretch:
                    // Clip to the cells boundaries if needed.
                    if (!this.ClipLabelsToBounds)
                    {
                        // Without clipping, a wider label keeps its desired width, spilling into
                        // the next cell.
                        right = Math.Max(left + labelDesiredWidth, right);
                    }

                    // To avoid the label to overflow on the next cell when using stretch because two different rounding of float numbers.
                    right = (int)right;
                    break;
            }
        }
    }
}
