namespace Telerik.Windows.Controls.HeatMap
{
    using System;
    using System.Windows;

    /// <summary>
    /// Represents a panel which is made to host column and row labels of <see cref="RadHeatMap"/> control.
    /// </summary>
    public sealed class HeatMapRowLabelsPanel : HeatMapLabelsPanelBase
    {
        /// <summary>
        /// Identifies the <see cref="Position"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(HeatMapRowLabelsPanelPosition), typeof(HeatMapRowLabelsPanel), new PropertyMetadata(HeatMapRowLabelsPanelPosition.Left));

        /// <summary>
        /// When 0 or less, the number of children is used instead, so each child counts as one row.
        /// </summary>
        internal int RowsCount;

        /// <summary>
        /// Gets or sets with which side of <see cref="HeatMapColorGrid"/> the labels panel is positioned.
        /// </summary>
        /// <value>The position.</value>
        public HeatMapRowLabelsPanelPosition Position
        {
            get { return (HeatMapRowLabelsPanelPosition)this.GetValue(PositionProperty); }
            set { this.SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="availableSize">The available size that parent element can give to the child elements.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double neededWidth = 0;

            int rows;

            if (this.RowsCount > 0)
            {
                rows = this.RowsCount;
            }
            else
            {
                rows = this.Children.Count;
            }

            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapRowLabel label = this.Children[i] as HeatMapRowLabel;

                if (label != null)
                {
                    double top = 0;
                    double bottom = 0;
                    double labelAvailableHeight = double.PositiveInfinity;

                    // Row edges can only be derived from a finite height; with infinite height
                    // each label is measured unconstrained.
                    if (!double.IsInfinity(availableSize.Height))
                    {
                        this.CalculateTopAndBottomForMeasure(label.Index, rows, availableSize.Height, out top, out bottom);
                        // top is truncated to match the integer y that arrange uses. For top 20.5
                        // and bottom 40, the height is 40 - 20 = 20.
                        labelAvailableHeight = this.ClipLabelsToBounds ? bottom - (int)top : double.PositiveInfinity;
                    }

                    label.Measure(new Size(double.PositiveInfinity, labelAvailableHeight));
                    neededWidth = Math.Max(neededWidth, label.DesiredSize.Width);
                }
            }

            // With infinite height the panel asks for none; the width is the widest label.
            double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;

            return new Size(neededWidth, height);
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size result = base.ArrangeOverride(finalSize);

            int rows;

            if (this.RowsCount > 0)
            {
                rows = this.RowsCount;
            }
            else
            {
                rows = this.Children.Count;
            }

            for (int i = 0; i < this.Children.Count; i++)
            {
                HeatMapRowLabel label = this.Children[i] as HeatMapRowLabel;

                if (label != null)
                {
                    double top;
                    double bottom;

                    this.CalculateTopAndBottomForArrange(label.Index, rows, label.VerticalAlignment, label.DesiredSize.Height, result.Height, out top, out bottom);
                    // top is cast to an integer pixel, and the height is measured from the
                    // truncated top to avoid a one-pixel gap or overlap.
                    label.Arrange(new Rect(0, (int)top, result.Width, bottom - (int)top));
                }
            }

            return result;
        }

        /// <summary>
        /// This mirrors the column calculation on the Y axis. The first row starts at 0 and the
        /// last row ends at availableHeight.
        /// </summary>
        private void CalculateTopAndBottomForMeasure(int index, int actualRowsCount, double availableHeight, out double top, out double bottom)
        {
            // On the uppermost row, always use the available size.
            if (index == 0)
            {
                top = 0;
            }
            else
            {
                top = HeatMapColorGrid.CalculateCellInnerStartY(
                    index,
                    actualRowsCount,
                    (int)availableHeight,
                    this.CellBorderThickness);
                
                // A border of 1 shifts by a full pixel; others shift by half, so a border of 4
                // shifts by 2.
                top -= this.CellBorderThickness == 1 ? 1 : this.CellBorderThickness / 2.0;
                
                // Clamped so the edge is never negative.
                top = Math.Max(0, top);
            }

            // The last row absorbs the rounding remainder by ending exactly at the available
            // height.
            if (index == actualRowsCount - 1)
            {
                bottom = availableHeight;
            }
            else
            {
                bottom = HeatMapColorGrid.CalculateCellInnerStartY(
                    index + 1,
                    actualRowsCount,
                    (int)availableHeight,
                    this.CellBorderThickness);

                bottom -= this.CellBorderThickness == 1 ? 1 : this.CellBorderThickness / 2.0;

                bottom = Math.Max(0, bottom);
            }
        }

        /// <summary>
        /// Narrows or moves the row span by vertical alignment. With clipping, the result never
        /// leaves the row.
        /// </summary>
        private void CalculateTopAndBottomForArrange(int index, int actualRowsCount, VerticalAlignment verticalAlignment, double labelDesiredHeight, double availableHeight, out double top, out double bottom)
        {
            this.CalculateTopAndBottomForMeasure(index, actualRowsCount, availableHeight, out top, out bottom);

            switch (verticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    double oldTop = top;

                    // Bottom alignment grows upwards from the row's bottom edge; clipping keeps it
                    // below the row's top.
                    top = bottom - labelDesiredHeight;
                    if (this.ClipLabelsToBounds)
                    {
                        top = Math.Max(top, oldTop);
                    }
                    break;
                case VerticalAlignment.Top:
                    double oldBottom = bottom;

                    // Top alignment grows downwards; clipping caps it at the row's bottom.
                    bottom = top + labelDesiredHeight;
                    if (this.ClipLabelsToBounds)
                    {
                        bottom = Math.Min(bottom, oldBottom);
                    }
                    break;
                case VerticalAlignment.Center:
                    // For row 0..30 and a 40-high label, the unclipped span is -5..35; clipped, it
                    // is 0..30.
                    double center = (top + bottom) / 2;
                    double newTop = center - labelDesiredHeight / 2;
                    double newBottom = newTop + labelDesiredHeight;

                    if (this.ClipLabelsToBounds)
                    {
                        top = Math.Max(top, newTop);
                        bottom = Math.Min(bottom, newBottom);
                    }
                    else
                    {
                        top = newTop;
                        bottom = newBottom;
                    }
                    break;
                case VerticalAlignment.Stretch:
                    // Clip to the cells boundaries if needed.
                    if (!this.ClipLabelsToBounds)
                    {
                        // Without clipping, a taller label keeps its desired height and may
                        // overlap the next row.
                        bottom = (int)Math.Max(top + labelDesiredHeight, bottom);
                    }

                    // To avoid the label to overflow on the next cell when using stretch because two different rounding of float numbers.
                    bottom = (int)bottom;
                    break;
            }
        }
    }
}
